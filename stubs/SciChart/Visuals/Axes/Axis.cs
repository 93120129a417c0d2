// Stand-in for SciChart (not served): chart axes, plain (presentation only).
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Abt.Controls.SciChart.Visuals.Axes
{
    public enum AxisAlignment
    {
        Left,
        Right
    }

    public interface IAxisParams
    {
        IRange VisibleRange { get; set; }
    }

    public interface IAxis : IAxisParams
    {
        string Id { get; set; }

        Visibility Visibility { get; set; }

        AxisAlignment AxisAlignment { get; set; }

        bool DrawMajorGridLines { get; set; }

        /// <summary>
        /// The data value at a pixel coordinate along the axis.
        /// </summary>
        IComparable GetDataValue(double pixelCoordinate);
    }

    public class AxisCollection : ObservableCollection<IAxis>
    {
        /// <summary>
        /// The axis with this id, or null.
        /// </summary>
        public IAxis GetAxisById(string axisId) => this.FirstOrDefault(axis => axis.Id == axisId);
    }

    /// <summary>
    /// A value axis the views declare, by its id on the Y side (the series on it name that id), or
    /// as a surface's X axis. Its visible range is bindable; a change of it redraws the surface that
    /// holds the axis.
    /// </summary>
    public class NumericAxis : FrameworkContentElement, IAxis
    {
        public static readonly DependencyProperty VisibleRangeProperty = DependencyProperty.Register(
            nameof(VisibleRange), typeof(IRange), typeof(NumericAxis),
            new PropertyMetadata(null, (d, e) => ((NumericAxis)d).VisibleRangeChanged?.Invoke()));

        public string Id { get; set; }

        public IRange VisibleRange
        {
            get => (IRange)GetValue(VisibleRangeProperty);
            set => SetValue(VisibleRangeProperty, value);
        }

        public Visibility Visibility { get; set; }

        public AxisAlignment AxisAlignment { get; set; }

        public bool DrawMajorGridLines { get; set; } = true;

        /// <summary>
        /// Raised when another visible range is set.
        /// </summary>
        internal event Action VisibleRangeChanged;

        /// <summary>
        /// The surface whose X axis this is; null for a value axis.
        /// </summary>
        internal FrameworkElement Owner { get; set; }

        /// <summary>
        /// As an X axis, maps pixels across the surface's width onto the visible range; a value
        /// axis is not drawn: the lower bound of its range.
        /// </summary>
        public IComparable GetDataValue(double pixelCoordinate)
        {
            var range = VisibleRange as DoubleRange ?? new DoubleRange(0, 1);
            return Owner?.ActualWidth > 0 ? range.Min + pixelCoordinate / Owner.ActualWidth * range.Diff : range.Min;
        }
    }

    /// <summary>
    /// A logarithmic axis: holds its settings like the other axes; the surface draws it linearly.
    /// </summary>
    public class LogarithmicAxis : NumericAxis
    {
    }
}
