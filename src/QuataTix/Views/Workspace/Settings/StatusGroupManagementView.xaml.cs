/*
 * Code-behind for a settings view that re-reads its grid, MainDataGrid, whenever the inherited
 * UpdateBindings runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QuataTix.Views.InternalControls;

namespace QuataTix.Views.Workspace.Settings
{
    /// <summary>
    /// Interaction logic for StatusGroupManagementView.xaml
    /// </summary>
    public partial class StatusGroupManagementView
    {
        public StatusGroupManagementView()
        {
            InitializeComponent();
        }

        protected override void UpdateBindings()
        {
            base.UpdateBindings();
            // Follows the base update so the grid's item view is rebuilt from current item values.
            MainDataGrid.Items.Refresh();
        }
    }
}
