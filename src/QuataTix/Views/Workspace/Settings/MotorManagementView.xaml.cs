/*
 * Builds the motor settings view from its markup and has its binding update also re-read the
 * grid's rows.
 */
using System.Windows.Controls;

namespace QuataTix.Views.Workspace.Settings
{
    public partial class MotorManagementView
    {
        public MotorManagementView()
        {
            InitializeComponent();
        }

        protected override void UpdateBindings()
        {
            base.UpdateBindings();

            // The grid's items view is regenerated, so rows show source values even when those
            // changed without notification.
            MainDataGrid.Items.Refresh();
        }
    }
}
