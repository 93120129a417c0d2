using System.Windows;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.Views.Dialogs
{
    public partial class DriveSelectionView
    {
        /// <summary>
        /// Loads the matching XAML; the root dialog is built here.
        /// </summary>
        public DriveSelectionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the dialog with the settings of the selected drive.
        /// </summary>
        private void OnConnectClick(object sender, RoutedEventArgs e)
        {
            ((DriveSelectionViewModel)DataContext).Connect();
        }

        /// <summary>
        /// Closes the dialog without a drive.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            ((DriveSelectionViewModel)DataContext).Cancel();
        }
    }
}
