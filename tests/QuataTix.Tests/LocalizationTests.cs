using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using QuataTix.ViewModels.Windows;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;
using Xunit;

namespace QuataTix.Tests
{
    // The culture is the whole program's: no other test reads a text while these change it.
    [CollectionDefinition(nameof(LocalizationTests), DisableParallelization = true)]
    [Collection(nameof(LocalizationTests))]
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
            while (!Directory.Exists(Path.Combine(source.FullName, "src", "QuataTix")))
                source = source.Parent;

            var keys = Directory.EnumerateFiles(Path.Combine(source.FullName, "src", "QuataTix"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => KeyUse.Matches(File.ReadAllText(file)))
                .Select(match => match.Groups.Values.Skip(1).First(group => group.Success).Value)
                .Distinct()
                .ToList();
            Assert.True(keys.Count >= 105, keys.Count + " keys found");

            // Read as the program reads them; no caller passes more than four format arguments.
            Assert.Empty(keys.Where(key => LocExtension.GetLocalizedValue<string>(key) == null));
            foreach (var key in keys)
                string.Format(LocExtension.GetLocalizedValue<string>(key), 1, 2, 3, 4);

            // The Russian and Chinese tables hold every key of the neutral one, each a valid format
            // with the same placeholders and file-dialog patterns.
            var strings = new ResourceManager("QuataTix.Resources.Strings", typeof(AboutViewModel).Assembly);
            var neutral = Table(strings, CultureInfo.InvariantCulture);
            foreach (var culture in new[] { "ru-RU", "zh-CN" })
            {
                var table = Table(strings, CultureInfo.GetCultureInfo(culture));
                Assert.Equal(neutral.Keys.Order(), table.Keys.Order());
                foreach (var (key, value) in table)
                {
                    string.Format(value, 1, 2, 3, 4);
                    Assert.Equal(Shape(neutral[key]), Shape(value));
                }
            }
        }

        private static Dictionary<string, string> Table(ResourceManager strings, CultureInfo culture) =>
            strings.GetResourceSet(culture, true, false).Cast<DictionaryEntry>().ToDictionary(entry => (string)entry.Key, entry => (string)entry.Value);

        // A text's placeholders in any order, then its file-dialog patterns in order.
        private static string Shape(string text) =>
            string.Join(" ", Regex.Matches(text, @"\{\d+\}").Select(match => match.Value).Distinct().Order()
                .Concat(Regex.Matches(text, @"\|\*\.\w+").Select(match => match.Value)));

        [Fact]
        public void CultureChange_MakesTheThreadCultureAndRaisesTheAboutTitleAgain()
        {
            var about = new AboutViewModel();
            var raised = new List<string>();
            about.PropertyChanged += (sender, args) => raised.Add(args.PropertyName);
            var culture = LocalizeDictionary.Instance.Culture;
            try
            {
                LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo("ru-RU");
                Assert.Equal("О программе", about.DisplayName);
                LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo("zh-CN");
                Assert.Equal("zh-CN", CultureInfo.CurrentCulture.Name);
                Assert.Equal("zh-CN", CultureInfo.CurrentUICulture.Name);
                Assert.Equal("关于", about.DisplayName);
            }
            finally
            {
                LocalizeDictionary.Instance.Culture = culture;
            }
            Assert.Contains(nameof(AboutViewModel.DisplayName), raised);
        }
    }
}
