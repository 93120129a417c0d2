namespace QuataTix.Views.Workspace.TestResults
{
    public partial class FrequencyResponseResultView
    {
        /// <summary>
        /// Loads the XAML, which holds only an empty Grid.
        /// </summary>
        public FrequencyResponseResultView()
        {
            InitializeComponent();
        }
    }
}
