using System.Windows.Controls;
using System.Windows;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.Views.Dialogs
{
    public partial class SerialNumberSettingView
    {
        /// <summary>
        /// Loads the matching XAML; the root dialog is built here.
        /// </summary>
        public SerialNumberSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Writes the serial number to the drive and closes the dialog.
        /// </summary>
        private void OnSetClick(object sender, RoutedEventArgs e)
        {
            ((SerialNumberSettingViewModel)DataContext).Set();
        }

        /// <summary>
        /// Closes the dialog without writing.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            ((SerialNumberSettingViewModel)DataContext).Cancel();
        }
    }
}
