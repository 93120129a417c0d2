using System.Windows;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.Views.Dialogs
{
    public partial class MotorAndDriveConfigurationView
    {
        /// <summary>
        /// Loads the matching XAML; the root dialog is built here.
        /// </summary>
        public MotorAndDriveConfigurationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the dialog with the selected drive type and motor.
        /// </summary>
        private void OnSetClick(object sender, RoutedEventArgs e)
        {
            ((MotorAndDriveConfigurationViewModel)DataContext).Set();
        }

        /// <summary>
        /// Closes the dialog without a configuration.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            ((MotorAndDriveConfigurationViewModel)DataContext).Cancel();
        }
    }
}
