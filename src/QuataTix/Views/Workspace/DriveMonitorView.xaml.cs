/*
 * Builds the XAML-defined control and opens the monitor expander only when the work area is taller
 * than 800.
 */
using QuataTix.Views.InternalControls;
using System.Windows;
using System.Windows.Controls;

namespace QuataTix.Views.Workspace
{
    public partial class DriveMonitorView : LocalizedUserControl
    {
        public DriveMonitorView()
        {
            InitializeComponent();
            // Runs after InitializeComponent creates MonitorExpander; a work area 1040 high
            // expands it, while one 720 high leaves it collapsed.
            MonitorExpander.IsExpanded = SystemParameters.WorkArea.Height > 800;
        }
    }
}
