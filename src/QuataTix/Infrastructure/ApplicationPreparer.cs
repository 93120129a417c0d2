using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using QuataTix.Exceptions;
using QuataTix.ExceptionHandler;
using QuataTix.Models.BusinessLogic.Extensions;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using WPFLocalizeExtension.Engine;
using System.Windows;
using System.Globalization;
using System.Reflection;
using static System.Diagnostics.Process;
using System.ComponentModel;

namespace QuataTix.Infrastructure
{
    /// <summary>
    /// Class-engine that helps to prepare the application to launch. <br/><br/>
    /// Usage: <br/><code>new ApplicationPreparer().CheckProcess().ConfigureLogging()</code>
    /// </summary>
    class ApplicationPreparer
    {
        /// <summary>
        /// Set by CheckProcess. ApplicationSettings reads it to skip writing the settings file.
        /// </summary>
        internal static bool AnotherProcessFound { get; private set; }
        /// <summary>
        /// Stays null when logging is disabled, because ConfigureLogging then returns early.
        /// </summary>
        internal static string LogFilePath { get; private set; }

        internal ApplicationPreparer CreateSubdirectoriesIfMissing()
        {
            // settings.json lives in the data folder, and reading LoggingEnabled below loads
            // ApplicationSettings from there.
            if (!Directory.Exists(ApplicationDirectory.GetDataDirectory()))
            {
                Directory.CreateDirectory(ApplicationDirectory.GetDataDirectory());
            }
            // Created only when LoggingEnabled is true. A missing or unreadable setting reads as
            // false.
            if (!Directory.Exists(ApplicationDirectory.GetLogsDirectory())
                && ApplicationSettings.GetSettingByKey<bool>("LoggingEnabled"))
            {
                Directory.CreateDirectory(ApplicationDirectory.GetLogsDirectory());
            }            
            return this;            
        }
        /// <summary>
        /// Checks whether there are other QuataTix running processes.
        /// </summary>
        internal ApplicationPreparer CheckProcess()
        {
            var process = GetCurrentProcess();
            var currentPath = ApplicationDirectory.GetExecutableDirectory();
            // The duplicate check below matches processes by this exact name, so a renamed
            // executable is refused at startup.
            if (process.ProcessName != "QuataTix")
            {
                throw new StartupException("The name of the executable file has been changed. Please rename it to QuataTix.exe");
            }
            var processes = GetProcesses();

            try
            {
                // Only processes with the same name whose GetDirectoryPath equals this executable's
                // folder count, and the current process is one of them. A copy started from
                // another folder is not treated as a duplicate.
                var count = processes.Count(p => p.ProcessName == process.ProcessName && p.GetDirectoryPath() == currentPath);
                if (count > 1)
                {
                    AnotherProcessFound = true;
                }
            }
            catch (Win32Exception)
            {
                // Failing to inspect processes stops startup with a message instead of assuming
                // there is no duplicate.
                throw new StartupException("Cannot check process. Close the application or check the status of the process in Task Manager");
            }            
            return this;
        }
        /// <summary>
        /// Prepares the NLog for logging.
        /// </summary>
        internal ApplicationPreparer ConfigureLogging()
        {
            // With logging disabled, no file target is configured and LogFilePath stays null.
            if (!ApplicationSettings.GetSettingByKey<bool>("LoggingEnabled"))
            {
                return this;
            }

            LoggingConfiguration config = new();           
            FileTarget fileTarget = new();
            config.AddTarget("logfile", fileTarget);

            // The sortable "s" format with a fixed culture gives yyyy-MM-ddTHH:mm:ss regardless of
            // user locale. Colons are not allowed in Windows file names, so they become
            // underscores.
            var name = DateTime.Now.ToString("s", CultureInfo.GetCultureInfo("en-US")).Replace(':', '_');
            // A new file per launch. Two launches within the same second share a name.
            LogFilePath = ApplicationDirectory.GetLogsDirectory() + "\\" + name + ".log";

            fileTarget.FileName = LogFilePath;
            fileTarget.Encoding = Encoding.UTF8;
            // NLog now keeps the file open by default; closed between writes, the live log can be
            // read by the log window.
            fileTarget.KeepFileOpen = false;

            // NLog has no qpc renderer any more: this one gives the seconds elapsed since the
            // previous message.
            var stopwatch = Stopwatch.StartNew();
            long previous = 0;
            NLog.LogManager.Setup().SetupExtensions(extensions => extensions.RegisterLayoutRenderer("qpc", logEvent =>
            {
                var now = stopwatch.ElapsedTicks;
                return ((now - System.Threading.Interlocked.Exchange(ref previous, now)) / (double)Stopwatch.Frequency)
                    .ToString("0.0000", CultureInfo.InvariantCulture);
            }));

            CsvLayout csvLayout = new()
            {
                Delimiter = CsvColumnDelimiterMode.Space,
                WithHeader = false,
                Quoting = CsvQuotingMode.Nothing
            };

            // Negative padding left-aligns each column to a fixed width. With a space delimiter
            // and no quoting, this produces a plain aligned text log.
            csvLayout.Columns.Add(new CsvColumn() { Name = "Time", Layout = "${time:padding=-14}" });
            // qpc logs the time elapsed since the previous message.
            csvLayout.Columns.Add(new CsvColumn() { Name = "DiffTime", Layout = "${qpc:padding=-9}" });
            csvLayout.Columns.Add(new CsvColumn() { Name = "Level", Layout = "${level:padding=-8}" });
            csvLayout.Columns.Add(new CsvColumn() { Name = "Sender", Layout = "${logger:padding=-22}" });
            csvLayout.Columns.Add(new CsvColumn() { Name = "Message", Layout = "${message}" });
            csvLayout.Columns.Add(new CsvColumn() { Name = "Exception", Layout = "${exception:format=tostring}" });

            fileTarget.Layout = csvLayout;

            // Every logger, at Trace and above, writes to this file.
            LoggingRule rule = new("*", LogLevel.Trace, fileTarget);
            config.LoggingRules.Add(rule);


            // Assigning the configuration is what activates it.
            NLog.LogManager.Configuration = config;
            return this;
        }
        /// <summary>
        /// Prepare the WPF application culture.
        /// </summary>
        internal ApplicationPreparer ConfigureCulture()
        {
            // Falls back to en-US when the setting is missing or unreadable. An unknown culture
            // name makes GetCultureInfo throw.
            var language = ApplicationSettings.GetSettingByKey<string>("Language", "en-US");
            LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo(language);
            return this;
        }
        /// <summary>
        /// Prepare the application to cath unjandled exceptions.
        /// </summary>
        internal ApplicationPreparer ConfigureExceptionHandler(Action callback)
        {
            // The subject carries the assembly version so reports from different builds can be
            // told apart.
            UIException.Start("smtp.mail.ru",
                          587,
                          "<smtp-password>",
                          "smtp.mail.ru",
                          "error-reports@mailer.example",
                          "error-reports@mailer.example",
                          $"Exception in QuataTix {Assembly.GetExecutingAssembly().GetName().Version}",
                          callback);
            return this;
        }
        /// <summary>
        /// Prepare application compatibility with MahApps and SciChart
        /// </summary>
        internal ApplicationPreparer ConfigureFramework()
        {
            // A process-wide WPF switch that cannot be changed once it has been used, so it must
            // be set before any TextBox is created.
            FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;
            return this;
        }
    }
}
