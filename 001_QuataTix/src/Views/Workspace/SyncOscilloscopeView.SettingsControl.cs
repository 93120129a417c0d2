using System.Windows.Controls;

namespace QuataTix.Views.Workspace
{
    public partial class SyncOscilloscopeViewSettingsControl
    {
        /// <summary>
        /// Loads the XAML; TimeSlider stays null until this runs.
        /// </summary>
        public SyncOscilloscopeViewSettingsControl()
        {
            InitializeComponent();
        }
    }
}
