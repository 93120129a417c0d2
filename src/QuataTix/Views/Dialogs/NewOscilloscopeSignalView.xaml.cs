using System.Windows;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.Views.Dialogs
{
    /// <summary>
    /// NewOscilloscopeSignalView.xaml 的交互逻辑
    /// </summary>
    public partial class NewOscilloscopeSignalView
    {
        /// <summary>
        /// Loads the matching XAML; the root dialog is built here.
        /// </summary>
        public NewOscilloscopeSignalView()
        {
            // Must run before any other use of the dialog's content.
            InitializeComponent();
        }

        /// <summary>
        /// Adds the signal through the view model, which closes the dialog unless adding fails.
        /// </summary>
        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            ((NewOscilloscopeSignalViewModel)DataContext).Add();
        }

        /// <summary>
        /// Closes the dialog without adding.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            ((NewOscilloscopeSignalViewModel)DataContext).Cancel();
        }
    }
}
