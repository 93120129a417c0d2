/*
 * Checks two biquad filter designs through their rounded coefficients, an independent evaluation
 * of their digital response, and the Bode magnitude series each filter exposes for plotting.
 */
using System.Linq;
using System.Numerics;
using QuataTix.Models.BusinessLogic.Filters;
using Xunit;

namespace QuataTix.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// Gain in dB of the rounded biquad at the given frequency, sampled at 8 kHz.
        /// </summary>
        private static double DigitalGain(FilterParameters p, double frequency)
        {
            // z here is e^(−jω), the z⁻¹ of the transfer function, with ω taken from the frequency
            // over the 8 kHz rate, so B and A are polynomials in one-sample delays.
            var z = Complex.Exp(-Complex.ImaginaryOne * 2 * System.Math.PI * frequency / 8000);
            var b = (double)p.B[0] + (double)p.B[1] * z + (double)p.B[2] * z * z;
            var a = (double)p.A[0] + (double)p.A[1] * z + (double)p.A[2] * z * z;
            // At 0 Hz z is 1, so the gain there is just the ratio of the coefficient sums.
            return 20 * System.Math.Log10((b / a).Magnitude);
        }

        [Fact]
        public void BandStop_NotchesItsFrequencyAndPassesDc()
        {
            var filter = new BandStopFilter(1000, 0, 0.7m);

            Assert.Equal(new[] { 0.664m, -0.940m, 0.664m }, filter.FilterParameters.B);
            Assert.Equal(new[] { 1m, -0.941m, 0.329m }, filter.FilterParameters.A);
            Assert.True(DigitalGain(filter.FilterParameters, 1000) < -40);
            // The DC gain is exactly 0 dB: B sums to 0.664 − 0.940 + 0.664 = 0.388 and A to 1 −
            // 0.941 + 0.329 = 0.388.
            Assert.Equal(0, DigitalGain(filter.FilterParameters, 0), 9);

            // The plotted response: flat at 10 Hz, deepest next to 1 kHz.
            var magnitude = filter.BodeMagnitude.YValues;
            Assert.InRange(magnitude[0], -0.01, 0.01);
            var deepest = filter.BodeMagnitude.XValues[magnitude.IndexOf(magnitude.Min())];
            // The deepest plotted point is looked for, so the check allows a window around 1 kHz.
            Assert.InRange(deepest, 980, 1020);
        }

        [Fact]
        public void EqualizerBoost_RaisesItsFrequencyByTheGain()
        {
            var filter = new EqualizerBoostFilter(500, 6, 1);

            Assert.Equal(new[] { 1.160m, -1.551m, 0.519m }, filter.FilterParameters.B);
            Assert.Equal(new[] { 1m, -1.551m, 0.679m }, filter.FilterParameters.A);
            Assert.Equal(6, DigitalGain(filter.FilterParameters, 500), 1);
            // As for the band stop, 1.160 − 1.551 + 0.519 and 1 − 1.551 + 0.679 both give 0.128.
            Assert.Equal(0, DigitalGain(filter.FilterParameters, 0), 9);

            var magnitude = filter.BodeMagnitude.YValues;
            Assert.InRange(magnitude[0], -0.01, 0.01);
            Assert.Equal(6, magnitude.Max(), 1);
            Assert.InRange(filter.BodeMagnitude.XValues[magnitude.IndexOf(magnitude.Max())], 490, 510);

            // A quality factor of 0 leaves no filter rather than dividing by zero.
            filter = new EqualizerBoostFilter(500, 6, 0);
            Assert.All(filter.FilterParameters.B.Concat(filter.FilterParameters.A), c => Assert.Equal(0, c));
            Assert.Equal(0, filter.BodeMagnitude.Count);
        }
    }
}
