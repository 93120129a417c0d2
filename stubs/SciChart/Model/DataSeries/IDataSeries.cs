// Stand-in for SciChart (not served): the interfaces of the data series that hold the program's
// oscillograms, filter and Bode responses. Free of WPF types, so the program's data side runs
// without PresentationCore.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Abt.Controls.SciChart.Model.DataSeries
{
    /// <summary>
    /// A series of points, without its value types.
    /// </summary>
    public interface IDataSeries
    {
        /// <summary>
        /// The name of the series; the program uses it as the signal name.
        /// </summary>
        string SeriesName { get; set; }

        IList XValues { get; }

        /// <summary>
        /// The number of points.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// True when the series holds at least one point.
        /// </summary>
        bool HasValues { get; }

        /// <summary>
        /// Never null; a series that is not drawn reports a surface that does nothing.
        /// </summary>
        ISciChartSurface ParentSurface { get; }

        /// <summary>
        /// Held while the points change; a reader on another thread holds it while it copies
        /// them.
        /// </summary>
        object SyncRoot { get; }

        /// <summary>
        /// Raised after points are appended or cleared, on the thread that changed them.
        /// </summary>
        event EventHandler DataSeriesChanged;

        void Clear();

        /// <summary>
        /// The index of the point whose X value matches x as searchMode says; -1 when the series is
        /// empty.
        /// </summary>
        int FindIndex(IComparable x, SearchMode searchMode);
    }

    /// <summary>
    /// A series of points with X values of type TX and Y values of type TY.
    /// </summary>
    public interface IDataSeries<TX, TY> : IDataSeries
    {
        new IList<TX> XValues { get; }

        IList<TY> YValues { get; }

        /// <summary>
        /// Appends one point; y holds its single Y value.
        /// </summary>
        void Append(TX x, params TY[] y);

        /// <summary>
        /// Appends points; y holds one sequence of Y values, paired with x in order.
        /// </summary>
        void Append(IEnumerable<TX> x, params IEnumerable<TY>[] y);
    }

    /// <summary>
    /// A series of points with one Y value each.
    /// </summary>
    public interface IXyDataSeries<TX, TY> : IDataSeries<TX, TY>
    {
        void Append(TX x, TY y);

        /// <summary>
        /// Appends points, pairing x and y in order.
        /// </summary>
        void Append(IEnumerable<TX> x, IEnumerable<TY> y);
    }
}
