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
    /// The X axis of a surface: maps pixels across the surface's width onto its visible range.
    /// </summary>
    internal sealed class SurfaceXAxis : IAxis
    {
        private readonly FrameworkElement _owner;

        public SurfaceXAxis(FrameworkElement owner)
        {
            _owner = owner;
        }

        public string Id { get; set; }

        public IRange VisibleRange { get; set; }

        public Visibility Visibility { get; set; }

        public AxisAlignment AxisAlignment { get; set; }

        public bool DrawMajorGridLines { get; set; }

        public IComparable GetDataValue(double pixelCoordinate)
        {
            var range = VisibleRange as DoubleRange ?? new DoubleRange(0, 1);
            return _owner.ActualWidth > 0 ? range.Min + pixelCoordinate / _owner.ActualWidth * range.Diff : range.Min;
        }
    }

    /// <summary>
    /// A value axis the views declare by its id; the series on it name that id.
    /// </summary>
    public class NumericAxis : IAxis
    {
        public string Id { get; set; }

        public IRange VisibleRange { get; set; }

        public Visibility Visibility { get; set; }

        public AxisAlignment AxisAlignment { get; set; }

        public bool DrawMajorGridLines { get; set; } = true;

        /// <summary>
        /// A value axis is not drawn: the lower bound of its range.
        /// </summary>
        public IComparable GetDataValue(double pixelCoordinate) => (VisibleRange as DoubleRange)?.Min ?? 0d;
    }
}
