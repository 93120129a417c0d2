// Stand-in for SciChart (not served): the chart control, plain (presentation only). It draws each
// visible series as a polyline across its width, scaled to the X axis range (or the data's X extent)
// and to the series' own Y extent, and draws again when a series' points or an axis' range change;
// axes, annotations and modifiers are held but not drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals.Annotations;
using Abt.Controls.SciChart.Visuals.Axes;
using Abt.Controls.SciChart.Visuals.RenderableSeries;

namespace Abt.Controls.SciChart.Visuals
{
    public class SciChartSurface : Control
    {
        /// <summary>
        /// The series drawn; a view declares them in XAML or binds a view model's collection.
        /// </summary>
        public static readonly DependencyProperty RenderableSeriesProperty = DependencyProperty.Register(
            nameof(RenderableSeries), typeof(ObservableCollection<IRenderableSeries>), typeof(SciChartSurface),
            new PropertyMetadata(null, OnRenderableSeriesChanged));

        /// <summary>
        /// The X axis; a view declares it in XAML (or sets it from a style) to bind its range.
        /// </summary>
        public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register(
            nameof(XAxis), typeof(IAxis), typeof(SciChartSurface), new PropertyMetadata(null, OnXAxisChanged));

        /// <summary>
        /// The annotations held; a view declares them in XAML or binds a view model's collection.
        /// </summary>
        public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register(
            nameof(Annotations), typeof(AnnotationCollection), typeof(SciChartSurface),
            new PropertyMetadata(null, OnAnnotationsChanged));

        public SciChartSurface()
        {
            ViewportManager = new ViewportManager(this);
            YAxes.CollectionChanged += (sender, args) =>
            {
                foreach (var axis in args.NewItems?.OfType<NumericAxis>() ?? Enumerable.Empty<NumericAxis>())
                    AttachAxis(axis);
                AttachSeries(RenderableSeries);
            };
            SetCurrentValue(RenderableSeriesProperty, new ObservableCollection<IRenderableSeries>());
            SetCurrentValue(XAxisProperty, new NumericAxis());
            SetCurrentValue(AnnotationsProperty, new AnnotationCollection());
        }

        public ObservableCollection<IRenderableSeries> RenderableSeries
        {
            get => (ObservableCollection<IRenderableSeries>)GetValue(RenderableSeriesProperty);
            set => SetValue(RenderableSeriesProperty, value);
        }

        public AnnotationCollection Annotations
        {
            get => (AnnotationCollection)GetValue(AnnotationsProperty);
            set => SetValue(AnnotationsProperty, value);
        }

        public IAxis XAxis
        {
            get => (IAxis)GetValue(XAxisProperty);
            set => SetValue(XAxisProperty, value);
        }

        public AxisCollection YAxes { get; } = new AxisCollection();

        public ChartModifierBase ChartModifier { get; set; }

        public ViewportManager ViewportManager { get; }

        /// <summary>
        /// The area the series are drawn on: the surface itself.
        /// </summary>
        public UIElement GridLinesPanel => this;

        public void InvalidateElement() => InvalidateVisual();

        /// <summary>
        /// Renders the surface as it is now shown into a bitmap (at least 1 x 1 pixel).
        /// </summary>
        public BitmapSource ExportToBitmapSource()
        {
            var width = Math.Max(1, (int)Math.Ceiling(ActualWidth));
            var height = Math.Max(1, (int)Math.Ceiling(ActualHeight));
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
                context.DrawRectangle(new VisualBrush(this), null, new Rect(0, 0, width, height));
            }

            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));

            var series = (RenderableSeries ?? Enumerable.Empty<IRenderableSeries>()).Where(s => s.IsVisible).Select(s => (s, Points(s.DataSeries).ToList()))
                .Where(item => item.Item2.Count > 1).ToList();
            var xRange = XAxis.VisibleRange as DoubleRange ?? DataXRange();
            if (series.Count == 0 || xRange == null || xRange.Diff <= 0)
                return;

            foreach (var (renderable, points) in series)
            {
                var yMin = points.Min(p => p.Y);
                var yDiff = points.Max(p => p.Y) - yMin;
                var line = renderable as FastLineRenderableSeries;
                var pen = new Pen(new SolidColorBrush(line?.SeriesColor ?? Colors.Black), line?.StrokeThickness ?? 1);
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    var pixels = points.Select(p => new Point((p.X - xRange.Min) / xRange.Diff * ActualWidth,
                        ActualHeight - (yDiff > 0 ? (p.Y - yMin) / yDiff : 0.5) * ActualHeight)).ToList();
                    context.BeginFigure(pixels[0], false, false);
                    context.PolyLineTo(pixels.Skip(1).ToList(), true, false);
                }

                drawingContext.PushClip(new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight)));
                drawingContext.DrawGeometry(null, pen, geometry);
                drawingContext.Pop();
            }
        }

        private static void OnRenderableSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var surface = (SciChartSurface)d;
            if (e.OldValue is ObservableCollection<IRenderableSeries> oldSeries)
                oldSeries.CollectionChanged -= surface.OnSeriesCollectionChanged;
            if (e.NewValue is ObservableCollection<IRenderableSeries> newSeries)
                newSeries.CollectionChanged += surface.OnSeriesCollectionChanged;
            surface.AttachSeries(e.NewValue as IEnumerable<IRenderableSeries>);
        }

        private void OnSeriesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            AttachSeries(e.NewItems?.OfType<IRenderableSeries>());
        }

        /// <summary>
        /// Gives each series the surface's DataContext (for its bindings), its Y axis by id, and a
        /// redraw when its data series changes; then redraws.
        /// </summary>
        private void AttachSeries(IEnumerable<IRenderableSeries> series)
        {
            foreach (var renderable in series ?? Enumerable.Empty<IRenderableSeries>())
            {
                if (renderable is FastLineRenderableSeries line)
                {
                    if (!line.IsAttached)
                    {
                        line.IsAttached = true;
                        line.SetBinding(DataContextProperty, new System.Windows.Data.Binding(nameof(DataContext)) { Source = this });
                        line.DataSeriesChanged += RedrawOnDispatcher;
                    }

                    renderable.YAxis ??= YAxes.GetAxisById(line.YAxisId);
                }
            }

            InvalidateVisual();
        }

        private static void OnXAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var surface = (SciChartSurface)d;
            if (e.OldValue is NumericAxis oldAxis)
            {
                oldAxis.Owner = null;
                oldAxis.VisibleRangeChanged -= surface.InvalidateVisual;
            }

            if (e.NewValue is NumericAxis newAxis)
            {
                newAxis.Owner = surface;
                surface.AttachAxis(newAxis);
            }

            surface.InvalidateVisual();
        }

        /// <summary>
        /// Gives the axis the surface's DataContext (for its bindings) and a redraw when its
        /// visible range changes.
        /// </summary>
        private void AttachAxis(NumericAxis axis)
        {
            axis.SetBinding(DataContextProperty, new System.Windows.Data.Binding(nameof(DataContext)) { Source = this });
            axis.VisibleRangeChanged += InvalidateVisual;
        }

        private static void OnAnnotationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var surface = (SciChartSurface)d;
            if (e.OldValue is AnnotationCollection oldAnnotations)
                oldAnnotations.CollectionChanged -= surface.OnAnnotationsCollectionChanged;
            if (e.NewValue is AnnotationCollection newAnnotations)
                newAnnotations.CollectionChanged += surface.OnAnnotationsCollectionChanged;
            surface.AttachAnnotations(e.NewValue as AnnotationCollection);
        }

        private void OnAnnotationsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            AttachAnnotations(e.NewItems?.OfType<AnnotationBase>());
        }

        /// <summary>
        /// Gives each annotation the surface's DataContext, for its bindings.
        /// </summary>
        private void AttachAnnotations(IEnumerable<AnnotationBase> annotations)
        {
            foreach (var annotation in annotations ?? Enumerable.Empty<AnnotationBase>())
                annotation.SetBinding(DataContextProperty, new System.Windows.Data.Binding(nameof(DataContext)) { Source = this });
        }

        /// <summary>
        /// Redraws on the surface's thread: a series' points may change on another one.
        /// </summary>
        private void RedrawOnDispatcher() => Dispatcher.InvokeAsync(InvalidateVisual);

        /// <summary>
        /// The X extent of all series' points, or null when there are none.
        /// </summary>
        internal DoubleRange DataXRange()
        {
            var xValues = (RenderableSeries ?? Enumerable.Empty<IRenderableSeries>()).SelectMany(s => Points(s.DataSeries)).Select(p => p.X).ToList();
            return xValues.Count == 0 ? null : new DoubleRange(xValues.Min(), xValues.Max());
        }

        /// <summary>
        /// A copy of the series' points, taken under its lock: it may be appended meanwhile.
        /// </summary>
        private static IEnumerable<Point> Points(IDataSeries series)
        {
            if (series == null)
                return Enumerable.Empty<Point>();
            lock (series.SyncRoot)
            {
                switch (series)
                {
                    case IDataSeries<double, double> doubles:
                        return doubles.XValues.Zip(doubles.YValues, (x, y) => new Point(x, y)).ToList();
                    case IDataSeries<double, byte> bytes:
                        return bytes.XValues.Zip(bytes.YValues, (x, y) => new Point(x, y)).ToList();
                    default:
                        return Enumerable.Empty<Point>();
                }
            }
        }
    }

    /// <summary>
    /// Zooms the surface it belongs to.
    /// </summary>
    public class ViewportManager
    {
        private readonly SciChartSurface _surface;

        internal ViewportManager(SciChartSurface surface)
        {
            _surface = surface;
        }

        /// <summary>
        /// Sets the X axis range to the X extent of the data, and redraws; without data the range
        /// is kept.
        /// </summary>
        public void ZoomExtentsX()
        {
            var range = _surface.DataXRange();
            if (range != null)
                _surface.XAxis.VisibleRange = range;
            _surface.InvalidateVisual();
        }
    }
}
