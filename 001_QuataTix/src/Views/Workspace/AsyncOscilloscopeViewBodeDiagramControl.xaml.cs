using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace QuataTix.Views.Workspace
{
    /// <summary>
    /// Логика взаимодействия для AsyncOscilloscopeView.SettingsControl.xaml
    /// </summary>
    public partial class AsyncOscilloscopeViewSettingsControl : InternalControls.LocalizedUserControl
    {
        public AsyncOscilloscopeViewSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shared Click handler for the settings buttons. Clearing only keyboard focus would leave
        /// the logical focus stored in the content's focus scope.
        /// </summary>
        private void RemoveFocus(object sender, RoutedEventArgs e)
        {
            Keyboard.ClearFocus();
            // If Content is not a DependencyObject, the cast yields null and is passed on.
            FocusManager.SetFocusedElement(Content as DependencyObject, null);
        }
    }
}
