// Stand-in for SciChart (not served): the data series that hold the program's oscillograms, filter
// and Bode responses, and the functional generator preview. Free of WPF types, so the program's
// data side runs without PresentationCore; serializable, so it can go into a saved oscillogram.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Abt.Controls.SciChart.Model.DataSeries
{
    /// <summary>
    /// A series of points with one Y value each, kept in the order they were appended.
    /// </summary>
    [Serializable]
    public class XyDataSeries<TX, TY> : IXyDataSeries<TX, TY>
    {
        private readonly List<TX> _xValues = new List<TX>();
        private readonly List<TY> _yValues = new List<TY>();

        public string SeriesName { get; set; }

        /// <summary>
        /// Points out of X order are always taken; the flag is only kept.
        /// </summary>
        public bool AcceptsUnsortedData { get; set; }

        public IList<TX> XValues => _xValues;

        IList IDataSeries.XValues => _xValues;

        public IList<TY> YValues => _yValues;

        public int Count => _xValues.Count;

        public bool HasValues => Count > 0;

        public ISciChartSurface ParentSurface => NoSurface.Instance;

        /// <summary>
        /// The X values' list, so a deserialized series has it too.
        /// </summary>
        public object SyncRoot => _xValues;

        [field: NonSerialized]
        public event EventHandler DataSeriesChanged;

        public void Append(TX x, TY y)
        {
            lock (SyncRoot)
            {
                _xValues.Add(x);
                _yValues.Add(y);
            }

            DataSeriesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Append(IEnumerable<TX> x, IEnumerable<TY> y)
        {
            lock (SyncRoot)
            {
                foreach (var (xValue, yValue) in x.Zip(y))
                {
                    _xValues.Add(xValue);
                    _yValues.Add(yValue);
                }
            }

            DataSeriesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Append(TX x, params TY[] y) => Append(x, y[0]);

        public void Append(IEnumerable<TX> x, params IEnumerable<TY>[] y) => Append(x, y[0]);

        public void Clear()
        {
            lock (SyncRoot)
            {
                _xValues.Clear();
                _yValues.Clear();
            }

            DataSeriesChanged?.Invoke(this, EventArgs.Empty);
        }

        public int FindIndex(IComparable x, SearchMode searchMode)
        {
            var target = Convert.ToDouble(x);
            var index = -1;
            var distance = double.MaxValue;
            for (var i = 0; i < _xValues.Count; i++)
            {
                var d = Math.Abs(Convert.ToDouble(_xValues[i]) - target);
                if (d < distance)
                {
                    distance = d;
                    index = i;
                }
            }

            return index;
        }

        /// <summary>
        /// The parent of a series that no surface draws: suspending it does nothing.
        /// </summary>
        private sealed class NoSurface : ISciChartSurface, IDisposable
        {
            public static readonly NoSurface Instance = new NoSurface();

            public IDisposable SuspendUpdates() => this;

            public void Dispose()
            {
            }
        }
    }
}
