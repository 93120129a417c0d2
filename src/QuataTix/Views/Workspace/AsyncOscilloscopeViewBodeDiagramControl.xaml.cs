/*
 * Code-behind for a Bode diagram view. It exposes a width limit as a dependency property whose
 * change callback caps the main column's maximum width. It also forwards the save button click to
 * the oscilloscope view model bound as DataContext.
 */
using System.Collections.Immutable;

using System.Windows;
using System.Windows.Controls;



using Abt.Controls.SciChart.Visuals.Axes;
using Abt.Controls.SciChart.Model.DataSeries;
using QuataTix.Models;
using QuataTix.ViewModels.Workspace;
using Abt.Controls.SciChart.Visuals.RenderableSeries;

namespace QuataTix.Views.Workspace
{
    /// <summary>
    /// Логика взаимодействия для AsyncOscilloscopeViewBodeDiagramControl.xaml
    /// </summary>
    public partial class AsyncOscilloscopeViewBodeDiagramControl : InternalControls.LocalizedUserControl
    {
        /// <summary>
        /// The default is 400.0, but WPF calls MaxWidthChanged only when the effective value
        /// changes, so the default itself is never pushed to MainColumn.
        /// </summary>
        public static readonly DependencyProperty MaxDynamicWidthProperty = DependencyProperty
                                                                           .Register(nameof(MaxDynamicWidth),
                                                                                     typeof(double),
                                                                                     typeof(AsyncOscilloscopeViewBodeDiagramControl),
                                                                                     new UIPropertyMetadata(400.0, MaxWidthChanged));


        public object MaxDynamicWidth
        {
            // Unboxes the stored double, so reads return a double even though the wrapper is typed
            // object.
            get { return (double)GetValue(MaxDynamicWidthProperty); }
            set { SetValue(MaxDynamicWidthProperty, value); }
        }

        public AsyncOscilloscopeViewBodeDiagramControl()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When DataContext is null or of another type, the as-cast yields null and the
        /// null-conditional skips the save.
        /// </summary>
        private void OnSaveResponsesClick(object sender, RoutedEventArgs e) =>
            (DataContext as AsyncOscilloscopeViewModel)?.SaveResponses();


        private static void MaxWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (AsyncOscilloscopeViewBodeDiagramControl)d;

            var value = (double)e.NewValue;
            // Negative or NaN values become zero: -50 gives MaxWidth 0, while 250 stays 250.
            view.MainColumn.MaxWidth = value > 0 ? value : 0;
        }
    }
}
