using System.Numerics;
using Abt.Controls.SciChart.Model.DataSeries;
using QuataTix.Models.BusinessLogic.Extensions;
using Xunit;

namespace QuataTix.Tests
{
    public class DataSeriesTests
    {
        [Fact]
        public void ToComplex_TakesTheAppendedYValuesInOrderAsRealParts()
        {
            // The FFT input of a channel: its Y values, whichever Append form put them there.
            var channel = new XyDataSeries<double, double>();
            channel.Append(0, 1.5);
            channel.Append(new[] { 0.001, 0.002 }, new[] { -2.0, 3.0 });

            Assert.Equal(new[] { new Complex(1.5, 0), new Complex(-2, 0), new Complex(3, 0) }, channel.ToComplex());
        }
    }
}
