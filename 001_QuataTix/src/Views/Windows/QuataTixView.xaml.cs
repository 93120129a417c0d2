using MahApps.Metro.Controls;

namespace QuataTix.Views.Windows
{
    /// <summary>
    /// The main window: the active workspace screen, the menu and the status bar.
    /// </summary>
    public partial class QuataTixView : MetroWindow
    {
        public QuataTixView()
        {
            InitializeComponent();
        }
    }
}
