// Stand-in for MahApps.Metro (not served): a plain Window that hosts the in-window dialogs.
using System.Windows;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A window with the system chrome; dialogs are shown over its content
    /// (see <see cref="Dialogs.MetroWindowDialogExtensions"/>).
    /// </summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty ShowTitleBarProperty =
            DependencyProperty.Register(nameof(ShowTitleBar), typeof(bool), typeof(MetroWindow),
                new PropertyMetadata(true));

        public static readonly DependencyProperty WindowButtonCommandsProperty =
            DependencyProperty.Register(nameof(WindowButtonCommands), typeof(WindowButtonCommands),
                typeof(MetroWindow));

        /// <summary>
        /// Whether the title bar is shown; the stand-in keeps the system title bar either way.
        /// </summary>
        public bool ShowTitleBar
        {
            get { return (bool) GetValue(ShowTitleBarProperty); }
            set { SetValue(ShowTitleBarProperty, value); }
        }

        /// <summary>
        /// The minimize, maximize and close buttons; the stand-in uses the system ones.
        /// </summary>
        public WindowButtonCommands WindowButtonCommands
        {
            get { return (WindowButtonCommands) GetValue(WindowButtonCommandsProperty); }
            set { SetValue(WindowButtonCommandsProperty, value); }
        }
    }
}
