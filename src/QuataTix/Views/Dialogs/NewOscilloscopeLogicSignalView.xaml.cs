using System.Windows;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.Views.Dialogs
{
    public partial class NewOscilloscopeLogicSignalView
    {
        /// <summary>
        /// Loads the matching XAML; the root dialog is built here.
        /// </summary>
        public NewOscilloscopeLogicSignalView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds the logic signal through the view model, which closes the dialog unless the data are rejected.
        /// </summary>
        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            ((NewOscilloscopeLogicSignalViewModel)DataContext).Add();
        }

        /// <summary>
        /// Closes the dialog without adding.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            ((NewOscilloscopeLogicSignalViewModel)DataContext).Cancel();
        }
    }
}
