using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using QuataTix.ViewModels.Windows;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;
using Xunit;

namespace QuataTix.Tests
{
    public class LocalizationTests
    {
        // The ways the program names a key: GetLocalizedValue<string>("key"...),
        // "key".GetLocalizedValue<string>(), "key".Localize(), and XAxisTitle = "key", which the
        // functional generator reads back through GetLocalizedValue.
        private static readonly Regex KeyUse = new Regex(
            @"GetLocalizedValue<\w+>\(\s*""([^""]+)""|""([^""]+)""\s*\.\s*(?:GetLocalizedValue<\w+>\(\)|Localize\(\))|XAxisTitle\s*=\s*""([^""]+)""");

        [Fact]
        public void EveryKeyTheCodeUses_IsInTheStringTableAsAValidFormat()
        {
            var source = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(source.FullName, "001_QuataTix")))
                source = source.Parent;

            var keys = Directory.EnumerateFiles(Path.Combine(source.FullName, "001_QuataTix", "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => KeyUse.Matches(File.ReadAllText(file)))
                .Select(match => match.Groups.Values.Skip(1).First(group => group.Success).Value)
                .Distinct()
                .ToList();
            Assert.True(keys.Count >= 105, keys.Count + " keys found");

            // Read as the program reads them; no caller passes more than four format arguments.
            Assert.Empty(keys.Where(key => LocExtension.GetLocalizedValue<string>(key) == null));
            foreach (var key in keys)
                string.Format(LocExtension.GetLocalizedValue<string>(key), 1, 2, 3, 4);
        }

        [Fact]
        public void CultureChange_MakesTheThreadCultureAndRaisesTheAboutTitleAgain()
        {
            var about = new AboutViewModel();
            var raised = new List<string>();
            about.PropertyChanged += (sender, args) => raised.Add(args.PropertyName);
            var culture = LocalizeDictionary.Instance.Culture;
            try
            {
                LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo("zh-CN");
                Assert.Equal("zh-CN", CultureInfo.CurrentCulture.Name);
                Assert.Equal("zh-CN", CultureInfo.CurrentUICulture.Name);
                // The table is neutral, so every culture reads the English text.
                Assert.Equal("About", about.DisplayName);
            }
            finally
            {
                LocalizeDictionary.Instance.Culture = culture;
            }
            Assert.Contains(nameof(AboutViewModel.DisplayName), raised);
        }
    }
}
