/*
 * Code-behind for a settings view with a groups grid that commits open row edits on unload and
 * refreshes after each inherited binding update.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QuataTix.Views.InternalControls;

namespace QuataTix.Views.Workspace.Settings
{
    /// <summary>
    /// Interaction logic for ParameterGroupManagementView.xaml
    /// </summary>
    public partial class ParameterGroupManagementView
    {
        public ParameterGroupManagementView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Commits and ends any open row edit so its values reach the bound item before the grid
        /// goes away.
        /// </summary>
        private void DataGridOnUnloaded(object sender, RoutedEventArgs e)
        {
            ((DataGrid)sender).CommitEdit(DataGridEditingUnit.Row, true);
        }

        protected override void UpdateBindings()
        {
            base.UpdateBindings();
            // Runs after the base update so the groups grid re-reads its items.
            GroupsDataGrid.Items.Refresh();
        }
    }
}
