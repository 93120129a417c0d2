/*
 * Turns a chart series' Y values into complex numbers with a zero imaginary part; the X values are
 * dropped.
 */
using System.Linq;
using System.Numerics;
using Abt.Controls.SciChart.Model.DataSeries;

namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class DataSeriesExtensions
    {
        public static Complex[] ToComplex(this IDataSeries<double, double> series) => series.YValues.Select(y => new Complex(y, 0)).ToArray();
    }
}
