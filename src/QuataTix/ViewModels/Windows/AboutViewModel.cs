/*
 * Backs the About window with a localized title, the assembly version and a month-and-year build
 * date taken from the assembly file's PE header. Any property change in the localization engine,
 * such as a culture switch, raises notices for DisplayName and Date so bound views read them
 * again.
 */
using System;
using System.IO;
using System.Reflection;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;
using Caliburn.Micro;


namespace QuataTix.ViewModels.Windows
{
    public sealed class AboutViewModel : Screen
    {
        public AboutViewModel()
        {
            LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
            {                               
                NotifyOfPropertyChange(() => DisplayName);
                NotifyOfPropertyChange(() => Date);
            };
        }

        /// <summary>
        /// Reads the first 2048 bytes of the assembly file and follows the PE header pointer stored
        /// at offset 60. It then takes the 32-bit linker timestamp 8 bytes into that header as
        /// seconds since the Unix epoch.
        /// </summary>
        private static DateTime GetBuildDate()
        {
            const int PeHeaderOffset = 60;
            const int LinkerTimestampOffset = 8;
            const int HeaderBufferSize = 2048;

            var filePath = Assembly.GetCallingAssembly().Location;
            var buffer = new byte[HeaderBufferSize];

            using (Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                stream.Read(buffer, 0, HeaderBufferSize);
            }

            var headerStart = BitConverter.ToInt32(buffer, PeHeaderOffset);
            var secondsSinceEpoch = BitConverter.ToInt32(buffer, headerStart + LinkerTimestampOffset);

            var buildDate = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(secondsSinceEpoch);
            // Only the whole-hour part of the local UTC offset is added, so an offset of +05:30
            // shifts the time by 5 hours.
            return buildDate.AddHours(TimeZoneInfo.Local.GetUtcOffset(buildDate).Hours);
        }

        public override string DisplayName { get => LocExtension.GetLocalizedValue<string>("Main_AboutMenuItem"); set { } }

        public string Version
        {
            get
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                // A zero build number is dropped, so 2.3.0 gives "2.3" while 2.3.4 gives "2.3.4".
                // The revision is never shown.
                if (version.Build != 0)
                {
                    return $"{version.Major}.{version.Minor}.{version.Build}";
                }
                return $"{version.Major}.{version.Minor}";
            }
        }

        public static string Date => GetBuildDate().ToString("MMMM yyyy",  LocalizeDictionary.CurrentCulture);

    }
}
