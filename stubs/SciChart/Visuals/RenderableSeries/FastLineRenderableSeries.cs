// Stand-in for SciChart (not served): the series a surface draws, plain (presentation only).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Numerics;
using Abt.Controls.SciChart.Visuals.Axes;

namespace Abt.Controls.SciChart.Visuals.RenderableSeries
{
    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; set; }

        IAxis YAxis { get; set; }

        bool IsVisible { get; set; }
    }

    /// <summary>
    /// A series drawn as a line through its points. The views bind its data series; the surface
    /// that holds it gives it the surface's DataContext and redraws when its data series changes,
    /// or that series' points do.
    /// </summary>
    public class FastLineRenderableSeries : FrameworkContentElement, IRenderableSeries
    {
        public static readonly DependencyProperty DataSeriesProperty = DependencyProperty.Register(
            nameof(DataSeries), typeof(IDataSeries), typeof(FastLineRenderableSeries),
            new PropertyMetadata(null, OnDataSeriesChanged));

        public IDataSeries DataSeries
        {
            get => (IDataSeries)GetValue(DataSeriesProperty);
            set => SetValue(DataSeriesProperty, value);
        }

        /// <summary>
        /// Raised when another data series is set, or when the points of the set one are appended
        /// or cleared (then on the thread that changed them).
        /// </summary>
        internal event System.Action DataSeriesChanged;

        /// <summary>
        /// True once a surface holds the series.
        /// </summary>
        internal bool IsAttached { get; set; }

        public IAxis YAxis { get; set; }

        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// The series' name (its signal's abbreviation); a plain text, not a XAML name.
        /// </summary>
        public new string Name { get; set; }

        public string YAxisId { get; set; }

        public Color SeriesColor { get; set; } = Colors.Black;

        public int StrokeThickness { get; set; } = 1;

        public bool IsDigitalLine { get; set; }

        public bool AntiAliasing { get; set; }

        public ResamplingMode ResamplingMode { get; set; }

        public ControlTemplate RolloverMarkerTemplate { get; set; }

        private static void OnDataSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var line = (FastLineRenderableSeries)d;
            if (e.OldValue is IDataSeries oldSeries)
                oldSeries.DataSeriesChanged -= line.OnPointsChanged;
            if (e.NewValue is IDataSeries newSeries)
                newSeries.DataSeriesChanged += line.OnPointsChanged;
            line.DataSeriesChanged?.Invoke();
        }

        private void OnPointsChanged(object sender, System.EventArgs e) => DataSeriesChanged?.Invoke();
    }
}
