// Stand-in for SciChart (not served): the surface a data series reports as its parent. Free of WPF
// types.
using System;

namespace Abt.Controls.SciChart
{
    public interface ISciChartSurface
    {
        /// <summary>
        /// Holds back redrawing until the returned object is disposed.
        /// </summary>
        IDisposable SuspendUpdates();
    }
}
