using System.Windows;
using QuataTix.Models.BusinessLogic.Testing;
using QuataTix.ViewModels.Workspace;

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

        /// <summary>
        /// Runs the test of the list item whose button was clicked.
        /// </summary>
        private void OnRunTestClick(object sender, RoutedEventArgs e) =>
            ((TestsViewModel)DataContext)?.RunTest((ITest)((FrameworkElement)sender).DataContext);
    }
}
