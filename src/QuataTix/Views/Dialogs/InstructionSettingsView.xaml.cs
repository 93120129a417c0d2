using System.Windows;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.Views.Dialogs
{
    public partial class InstructionSettingsView
    {
        /// <summary>
        /// Loads the matching XAML; the root dialog is built here.
        /// </summary>
        public InstructionSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the dialog with the selected instruction type; with none selected it stays open.
        /// </summary>
        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            ((InstructionSettingsViewModel)DataContext).Confirm();
        }

        /// <summary>
        /// Closes the dialog without an instruction type.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            ((InstructionSettingsViewModel)DataContext).Cancel();
        }
    }
}
