/*
 * Sets the visible range of chart axes from a dictionary, finding each axis by its integer key
 * written as an invariant-culture string id.
 */
using System.Collections.Generic;
using System.Globalization;
using Abt.Controls.SciChart;
using Abt.Controls.SciChart.Visuals.Axes;

namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class AxisCollectionExtensions
    {
        public static void SetYVisibleRanges(this AxisCollection axes, Dictionary<int, IRange> ranges)
        {
            ranges.ForEach(range => ((IAxisParams)axes.GetAxisById(range.Key.ToString(CultureInfo.InvariantCulture))).VisibleRange = range.Value);
        }
    }
}
