using System.Diagnostics;
using System.IO;

namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class ProcessExtensions
    {
        /// <summary>
        /// The folder of the process's executable. Throws Win32Exception where the process can't
        /// be read.
        /// </summary>
        public static string GetDirectoryPath(this Process process) => Path.GetDirectoryName(process.MainModule!.FileName) ?? "";
    }
}
