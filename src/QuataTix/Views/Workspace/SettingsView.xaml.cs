using System.Windows.Controls;
using QuataTix.ViewModels.Workspace;
using QuataTix.Views.InternalControls;

namespace QuataTix.Views.Workspace
{
    public partial class SettingsView
    {
        public SettingsView()
        {
            InitializeComponent();
        }        

        /// <summary>
        /// Shows the settings page chosen in the list, named by its item's tag.
        /// </summary>
        private void OnPageSelected(object sender, SelectionChangedEventArgs e)
        {
            if (((ListBox)sender).SelectedItem is ListBoxItem item)
                ((SettingsViewModel)DataContext)?.ItemSelected((string)item.Tag);
        }
    }
}
