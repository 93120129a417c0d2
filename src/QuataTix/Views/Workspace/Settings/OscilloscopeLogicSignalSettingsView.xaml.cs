/*
 * Code-behind for the oscilloscope logic signal settings view: it builds its markup and refreshes
 * the main grid after each binding update.
 */
using System.Windows.Controls;

namespace QuataTix.Views.Workspace.Settings
{
    public partial class OscilloscopeLogicSignalSettingsView
    {
        public OscilloscopeLogicSignalSettingsView()
        {
            InitializeComponent();
        }

        protected override void UpdateBindings()
        {
            base.UpdateBindings();

            // This follows the base update and rebuilds the grid's item view, so unnotified
            // changes to the source items appear.
            MainDataGrid.Items.Refresh();
        }
    }
}
