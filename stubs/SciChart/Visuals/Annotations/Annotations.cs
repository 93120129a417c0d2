// Stand-in for SciChart (not served): chart annotations, plain (presentation only); they hold their
// settings and draw nothing.
using System;
using System.Collections.ObjectModel;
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
        public string YAxisId { get; set; }

        public IComparable X1 { get; set; }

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
