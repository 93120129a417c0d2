/*
 * Code-behind for a test result view that adds no behaviour beyond building its component tree
 * from markup.
 */
namespace QuataTix.Views.Workspace.TestResults
{
    public partial class FrequencyResponseResultView
    {
        /// <summary>
        /// Loads the XAML.
        /// </summary>
        public FrequencyResponseResultView()
        {
            InitializeComponent();
        }
    }
}
