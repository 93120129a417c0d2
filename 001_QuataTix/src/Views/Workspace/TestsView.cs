namespace QuataTix.Views.Workspace
{
    public partial class TestsView
    {
        /// <summary>
        /// Loads the XAML and creates the run-all button, list and ActiveItem host.
        /// </summary>
        public TestsView()
        {
            InitializeComponent();
        }
    }
}
