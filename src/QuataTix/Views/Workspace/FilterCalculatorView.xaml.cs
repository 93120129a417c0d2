using System.Windows;
using QuataTix.Views.Behaviors;

namespace QuataTix.Views.Workspace
{
    public partial class FilterCalculatorView
    {
        public FilterCalculatorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Focus leaves the edited value, so it is committed before the clicked action runs.
        /// </summary>
        private void RemoveFocus(object sender, RoutedEventArgs e) =>
              DependencyObjectExtension.RemoveFocus(this, null, e);
    }
}
