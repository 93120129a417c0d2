using System.Windows;
using QuataTix.ViewModels.OtherViewModels;

namespace QuataTix.Views.Workspace
{
    public partial class FilterCalculatorView
    {
        public FilterCalculatorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The handler casts DataContext, so it assumes the view is always bound to an
        /// OscilloscopeFilterCalculatorViewModel.
        /// </summary>
        private void RemoveFocus(object sender, RoutedEventArgs e) =>
              ((OscilloscopeFilterCalculatorViewModel) DataContext).RemoveFocus(e.OriginalSource);
    }
}
