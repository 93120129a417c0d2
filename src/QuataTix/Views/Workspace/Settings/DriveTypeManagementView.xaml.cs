/*
 * Code-behind for a drive type settings view that loads its markup and adds a grid refresh to the
 * inherited binding update.
 */
using System.Windows.Controls;

namespace QuataTix.Views.Workspace.Settings
{
    public partial class DriveTypeManagementView
    {
        public DriveTypeManagementView()
        {
            InitializeComponent();
        }

        protected override void UpdateBindings()
        {
            base.UpdateBindings();

            // Runs after the base update and re-reads every row from the source, including edits
            // that raised no change notification.
            MainDataGrid.Items.Refresh();
        }
    }
}
