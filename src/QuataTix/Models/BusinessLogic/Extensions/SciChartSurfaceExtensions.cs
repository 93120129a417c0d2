using System.Collections.Generic;
using System.Linq;
using Abt.Controls.SciChart;
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals;
using Abt.Controls.SciChart.Visuals.RenderableSeries;
using QuataTix.Models.POCO;

namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class SciChartSurfaceExtensions
    {
        /// <summary>
        /// Fits the time axis to the data and the value axis of each recorded channel to the range
        /// of its values.
        /// </summary>
        public static void OscilloscopeZoomExtents<T>(this SciChartSurface surface, IEnumerable<OscilloscopeSignal> signals, IEnumerable<T> channelSignals) =>
            surface.ZoomExtents(channelSignals, surface.RenderableSeries);

        /// <summary>
        /// As OscilloscopeZoomExtents, for the channels that are shown only.
        /// </summary>
        public static void OscilloscopeZoomExtentsToVisible<T>(this SciChartSurface surface, IEnumerable<OscilloscopeSignal> signals, IEnumerable<T> channelSignals) =>
            surface.ZoomExtents(channelSignals, surface.RenderableSeries.Where(s => s.IsVisible));

        private static void ZoomExtents<T>(this SciChartSurface surface, IEnumerable<T> channelSignals, IEnumerable<IRenderableSeries> series)
        {
            surface.ViewportManager.ZoomExtentsX();
            if (channelSignals == null)
                return;
            foreach (var channel in series.Where(s => s.YAxis != null && s.DataSeries is IDataSeries<double, double> data && data.HasValues))
            {
                var values = ((IDataSeries<double, double>)channel.DataSeries).YValues;
                double min = values.Min(), max = values.Max();
                // A flat signal still gets a range, so its line is drawn inside the axis.
                var margin = max > min ? (max - min) * 0.05 : 1;
                channel.YAxis.VisibleRange = new DoubleRange(min - margin, max + margin);
            }
        }
    }
}
