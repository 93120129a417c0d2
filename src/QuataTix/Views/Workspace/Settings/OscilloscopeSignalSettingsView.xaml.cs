/*
 * Code-behind for a settings view whose grid, MainDataGrid, is refreshed each time the inherited
 * UpdateBindings runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QuataTix.Views.InternalControls;

namespace QuataTix.Views.Workspace.Settings
{
    /// <summary>
    /// Interaction logic for OscilloscopeSignalSettingsView.xaml
    /// </summary>
    public partial class OscilloscopeSignalSettingsView
    {
        public OscilloscopeSignalSettingsView()
        {
            InitializeComponent();
        }

        protected override void UpdateBindings()
        {
            base.UpdateBindings();
            // Runs after the base update so the rebuilt item view shows the items' current values.
            MainDataGrid.Items.Refresh();
        }
    }
}
