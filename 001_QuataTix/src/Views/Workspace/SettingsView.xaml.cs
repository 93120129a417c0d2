using QuataTix.Views.InternalControls;

namespace QuataTix.Views.Workspace
{
    public partial class SettingsView
    {
        public SettingsView()
        {
            // Only initializes the XAML. The view defines no extra behaviour.
            InitializeComponent();
        }        
    }
}
