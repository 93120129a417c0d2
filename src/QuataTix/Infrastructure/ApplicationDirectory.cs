using System;
using System.Diagnostics;
using System.IO;
using static System.Diagnostics.Debug;

namespace QuataTix.Infrastructure
{
    /// <summary>
    /// The class contains settings and methode that give information about the path to related to application directories and the current status.
    /// </summary>
    static class ApplicationDirectory
    {
        /// <summary>
        /// Retrieves the executable folder name.
        /// </summary>
        internal static string GetExecutableDirectory()
        {
            // The folder of the running host executable. The ?? returns an empty string when no
            // directory can be derived.
            return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule!.FileName) ?? "";
        }
        /// <summary>
        /// Retrieves the assembly folder name.
        /// </summary>
        internal static string GetAssemblyDirectory()
        {
            // Can differ from the executable folder when the assembly is run by another host
            // executable.
            return AppDomain.CurrentDomain.BaseDirectory;
        }
        /// <summary>
        /// Retrieves the entire path to the logs directory.
        /// </summary>
        internal static string GetLogsDirectory()
        {
            // Logs and data hang off the executable folder, not the assembly folder. The backslash
            // ties these paths to Windows.
            return $"{GetExecutableDirectory()}\\logs";
        }
        /// <summary>
        /// Retrieves the entire path to the data directory.
        /// </summary>
        internal static string GetDataDirectory()
        {
            return $"{GetExecutableDirectory()}\\data";
        }
    }
}
