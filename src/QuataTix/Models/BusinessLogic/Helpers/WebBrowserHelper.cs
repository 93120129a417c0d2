using System.Diagnostics;

namespace QuataTix.Models.BusinessLogic.Helpers
{
    public static class WebBrowserHelper
    {
        /// <summary>
        /// Opens the address in the default browser.
        /// </summary>
        public static void OpenLink(string url) => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }
}
