/*
 * Code-behind for a settings view that refreshes its grid, MainDataGrid, after each inherited
 * binding update.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QuataTix.Views.InternalControls;

namespace QuataTix.Views.Workspace.Settings
{
    /// <summary>
    /// Interaction logic for ParameterSettingsView.xaml
    /// </summary>
    public partial class ParameterSettingsView
    {
        public ParameterSettingsView()
        {
            InitializeComponent();
        }

        protected override void UpdateBindings()
        {
            base.UpdateBindings();
            // Done after the base call so rows show the items' current values.
            MainDataGrid.Items.Refresh();
        }
    }
}
