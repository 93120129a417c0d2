using System.Windows;
using QuataTix.Views.Behaviors;

namespace QuataTix.Views.Workspace
{
    /// <summary>
    /// Interaction logic for FunctionalGeneratorSettingsView.xaml
    /// </summary>
    public partial class FunctionalGeneratorSettingsView
    {
        public FunctionalGeneratorSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Focus is moved from Surface to FocusDefault, which keeps this behaviour out of the view
        /// model.
        /// </summary>
        private void RemoveFocus(object sender, RoutedEventArgs e) =>
            DependencyObjectExtension.RemoveFocus(Surface, FocusDefault, e);
    }
}
