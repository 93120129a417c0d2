using System.Windows;
using System.Windows.Media;
using Abt.Controls.SciChart.Visuals.Annotations;
using QuataTix.ViewModels.Workspace;
using QuataTix.Views.InternalControls;

namespace QuataTix.Views.Workspace
{
    /// <summary>
    /// The asynchronous oscilloscope: the four channels, the logic analyzer, the settings and the
    /// frequency response.
    /// </summary>
    public partial class AsyncOscilloscopeView : LocalizedUserControl
    {
        private VerticalLineAnnotation _triggerLine;

        public AsyncOscilloscopeView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Marks the trigger position of the shown oscillogram: a vertical line at x seconds.
        /// </summary>
        public void DrawVerticalLine(double x)
        {
            RemoveTriggerLine();
            _triggerLine = new VerticalLineAnnotation
            {
                X1 = x,
                YAxisId = "0",
                StrokeThickness = 1,
                Stroke = Brushes.Black
            };
            Oscillo.Annotations.Add(_triggerLine);
        }

        private void RemoveTriggerLine()
        {
            if (_triggerLine != null)
                Oscillo.Annotations.Remove(_triggerLine);
            _triggerLine = null;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is AsyncOscilloscopeViewModel oldViewModel)
                oldViewModel.OscillogramReceived -= OnOscillogramReceived;
            if (e.NewValue is AsyncOscilloscopeViewModel newViewModel)
                newViewModel.OscillogramReceived += OnOscillogramReceived;
        }

        /// <summary>
        /// The trigger line belongs to the previous oscillogram; the new one marks its own.
        /// </summary>
        private void OnOscillogramReceived()
        {
            RemoveTriggerLine();
            Oscillo.InvalidateElement();
        }
    }
}
