// Stand-in for SciChart (not served): chart annotations, plain (presentation only); they hold their
// settings and draw nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Abt.Controls.SciChart.Visuals.Annotations
{
    public enum AnnotationCanvas
    {
        AboveChart
    }

    public enum AnnotationCoordinateMode
    {
        RelativeX
    }

    public enum HorizontalAnchorPoint
    {
        Left
    }

    public enum VerticalAnchorPoint
    {
        Top
    }

    public abstract class AnnotationBase : Control
    {
        public static readonly DependencyProperty X1Property = DependencyProperty.Register(
            nameof(X1), typeof(IComparable), typeof(AnnotationBase));

        public static readonly DependencyProperty X2Property = DependencyProperty.Register(
            nameof(X2), typeof(IComparable), typeof(AnnotationBase));

        public string YAxisId { get; set; }

        /// <summary>
        /// Bindable, as the surface that holds the annotation gives it its DataContext.
        /// </summary>
        public IComparable X1
        {
            get => (IComparable)GetValue(X1Property);
            set => SetValue(X1Property, value);
        }

        /// <summary>
        /// The right edge of an annotation that spans a segment; bindable like X1.
        /// </summary>
        public IComparable X2
        {
            get => (IComparable)GetValue(X2Property);
            set => SetValue(X2Property, value);
        }

        public IComparable Y1 { get; set; }

        /// <summary>
        /// Raised when the middle mouse button is pressed on the annotation.
        /// </summary>
        public event MouseButtonEventHandler MouseMiddleButtonDown;

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.ChangedButton == MouseButton.Middle)
                MouseMiddleButtonDown?.Invoke(this, e);
        }
    }

    public abstract class LineAnnotationBase : AnnotationBase
    {
        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }
    }

    public class HorizontalLineAnnotation : LineAnnotationBase
    {
        public bool ShowLabel { get; set; }
    }

    public class VerticalLineAnnotation : LineAnnotationBase
    {
    }

    /// <summary>
    /// A box over the chart's segment from X1 to X2.
    /// </summary>
    public class BoxAnnotation : AnnotationBase
    {
    }

    public class TextAnnotation : AnnotationBase
    {
        public string Text { get; set; }

        public AnnotationCanvas AnnotationCanvas { get; set; }

        public AnnotationCoordinateMode CoordinateMode { get; set; }

        public HorizontalAnchorPoint HorizontalAnchorPoint { get; set; }

        public VerticalAnchorPoint VerticalAnchorPoint { get; set; }
    }

    public class AnnotationCollection : ObservableCollection<AnnotationBase>
    {
    }
}
