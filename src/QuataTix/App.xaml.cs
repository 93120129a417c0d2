using System.Windows;

namespace QuataTix
{
    /// <summary>
    /// The WPF application. Its resources hold the bootstrapper, which shows the main window.
    /// </summary>
    public partial class App : Application
    {
    }
}
