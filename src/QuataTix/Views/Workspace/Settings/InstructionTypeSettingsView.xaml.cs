/*
 * Instruction type settings view code-behind: it builds its markup and re-reads the main grid
 * whenever the inherited binding update runs.
 */
using System.Windows.Controls;

namespace QuataTix.Views.Workspace.Settings
{
    public partial class InstructionTypeSettingsView
    {
        public InstructionTypeSettingsView()
        {
            InitializeComponent();
        }

        protected override void UpdateBindings()
        {
            base.UpdateBindings();

            // The base step comes first, so this refresh then rebuilds the grid's item view and
            // shows current source values.
            MainDataGrid.Items.Refresh();
        }
    }
}
