/*
 * Splits data points into a time array and a value array, both in sequence order; each call
 * enumerates the sequence again.
 */
using System.Collections.Generic;
using System.Linq;
using QuataTix.Models.DTO;

namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class DataPointExtensions
    {
        public static double[] GetTime(this IEnumerable<DataPoint> points) => points.Select(p => p.Time).ToArray();

        public static double[] GetValues(this IEnumerable<DataPoint> points) => points.Select(p => p.Value).ToArray();
    }
}
