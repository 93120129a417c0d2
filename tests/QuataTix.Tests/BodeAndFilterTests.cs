using System;
using System.Linq;
using System.Numerics;
using Abt.Controls.SciChart.Model.DataSeries;
using QuataTix.Exceptions;
using QuataTix.Models.BusinessLogic.Filters;
using QuataTix.Models.BusinessLogic.Math;
using Xunit;

namespace QuataTix.Tests
{
    public class BodeAndFilterTests
    {
        // A 2048-sample record at 10 kHz, as the jobs take it: one bin is 1/(1e-4·2048) Hz.
        private const int N = 2048;
        private const double SampleTime = 1e-4;

        // Periodic multisine with bins 0..1023 at unit amplitude, and the same through H(k).
        private static (double[] Input, double[] Output) Through(Func<int, Complex> h)
        {
            var input = new double[N];
            var output = new double[N];
            for (var k = 0; k < N / 2; k++)
            {
                var hk = h(k);
                for (var n = 0; n < N; n++)
                {
                    var angle = 2 * Math.PI * k * n / N;
                    input[n] += Math.Cos(angle);
                    output[n] += hk.Magnitude * Math.Cos(angle + hk.Phase);
                }
            }
            return (input, output);
        }

        [Fact]
        public void PureTone_LandsInItsBinWithHalfItsAmplitudeAndItsPhase_OnTheFftAndTheDftPath()
        {
            // 3·cos(2π·5n/N + 0.4): the one-sided spectrum (N/2 bins, scaled by 2/N) holds the
            // tone's amplitude in bin 5 and nothing elsewhere; 64 samples take the radix-2
            // transform, 60 the direct one.
            foreach (var n in new[] { 64, 60 })
            {
                var tone = Enumerable.Range(0, n).Select(i => 3 * Math.Cos(2 * Math.PI * 5 * i / n + 0.4)).ToArray();
                var amplitude = Bode.GetBodeAmplitude(tone);
                Assert.Equal(n / 2, amplitude.Length);
                for (var k = 1; k < n / 2; k++)
                    Assert.Equal(k == 5 ? 3 : 0, amplitude[k], 9);

                var spectrum = n == 64 ? Butterfly.DecimationInFrequency(tone) : Fourier.DiscreteTransform(tone);
                Assert.Equal(0.4, spectrum[5].Phase, 9);
            }
        }

        [Fact]
        public void FirstOrderLag_HasItsBandwidthAtTheCornerWithMinus45Degrees_AndNoCrossover()
        {
            // H = 1/(1 + j·k/300), as the jobs analyse it: -3.01 dB and -45° at bin 300.
            var (input, output) = Through(k => 1 / new Complex(1, k / 300.0));
            var phase = Bode.GetBodePhase(input, output, true);
            var phaseFitted = Bode.GetBodePhase(input, output, true, true);
            var freq = Bode.GetBodeFrequency(SampleTime, phase.Length);
            var amp = Bode.GetBodeAmplitude(input, output, phase.Length);

            Assert.Equal(1024, phase.Length);
            // Without the chirp's cut, a record twice as long also gives 1024 bins, half as wide.
            var longPhase = Bode.GetBodePhase(input.Concat(input), output.Concat(output), false);
            Assert.Equal(1024, longPhase.Length);
            Assert.Equal(-45, longPhase[600], 6);
            Assert.Equal(300 / (SampleTime * N), freq[300], 9);
            Assert.Equal(-10 * Math.Log10(2), amp[300], 6);
            Assert.Equal(-45, phase[300], 6);
            Assert.Equal(-Math.Atan(1000 / 300.0) * 180 / Math.PI, phase[1000], 6);
            // The degree-7 fit finds the corner within one bin.
            Assert.InRange(BodeAnalysis.FindBandwidthFrequency(freq, amp), freq[299], freq[301]);
            // The phase never reaches -180°.
            Assert.Throws<BodeAnalysisException>(() => BodeAnalysis.FindCrossoverFrequency(freq, phaseFitted));
        }

        [Fact]
        public void ThreeSampleDelay_CrossesMinus180AtBin342_AndHasNoBandwidth()
        {
            // Phase -360°·3k/2048 passes -180° between bins 341 and 342 (1024/3 = 341.3); the
            // amplitude stays 0 dB, so -3 dB is never reached.
            var (input, output) = Through(k => Complex.FromPolarCoordinates(1, -2 * Math.PI * 3 * k / N));
            var phase = Bode.GetBodePhase(input, output, true);
            var phaseFitted = Bode.GetBodePhase(input, output, true, true);
            var freq = Bode.GetBodeFrequency(SampleTime, phase.Length);
            var amp = Bode.GetBodeAmplitude(input, output, phase.Length);

            Assert.Equal(freq[342], BodeAnalysis.FindCrossoverFrequency(freq, phase));
            Assert.Equal(freq[342], BodeAnalysis.FindCrossoverFrequency(freq, phaseFitted));
            Assert.Throws<BodeAnalysisException>(() => BodeAnalysis.FindBandwidthFrequency(freq, amp));
        }

        [Fact]
        public void Approximation_KeepsALowDegreeCurveAndRemovesRipple()
        {
            // Least squares of degree 7 over the job's frequency axis: a quadratic passes through,
            // a ±0.5 alternating ripple on it is all but gone.
            var freq = Bode.GetBodeFrequency(SampleTime, 1024);
            var curve = freq.Select(f => 2 - 3e-3 * f + 1e-6 * f * f).ToArray();
            var fitted = Approximation.Fit(freq, curve.Select((y, i) => y + (i % 2 == 0 ? 0.5 : -0.5)).ToArray());

            Assert.All(Enumerable.Range(0, 1024), i => Assert.Equal(curve[i], fitted[i], 0.05));
        }

        private static double At(XyDataSeries<double, double> series, double frequency) =>
            series.YValues[Enumerable.Range(0, series.Count).OrderBy(i => Math.Abs(series.XValues[i] - frequency)).First()];

        [Fact]
        public void LowPassFilter_BilinearCoefficientsWithUnitDcGain_AndGainFactorAsTheLevelAtItsFrequency()
        {
            // 1000 Hz at 8 kHz: K = tan(π/8), z = 1 + K/g + K²; B = K²·[1, 2, 1]/z = 0.108, 0.216,
            // 0.108; A = 1, 2(K²-1)/z = -1.045, (1 - K/g + K²)/z = 0.478, and A[1] takes the
            // difference of the rounded sums (0.432 - 0.433).
            var filter = new LowPassFilter(1000, 0, 0);
            Assert.Equal(new[] { 0.108m, 0.216m, 0.108m }, filter.FilterParameters.B);
            Assert.Equal(new[] { 1m, -1.046m, 0.478m }, filter.FilterParameters.A);

            // A value out of range is refused and leaves the coefficients; a valid one recomputes.
            var parameters = filter.FilterParameters;
            filter.Frequency = 2001;
            Assert.NotEmpty(filter[nameof(Filter.Frequency)]);
            Assert.Same(parameters, filter.FilterParameters);
            // So does a valid gain while the frequency is still refused.
            filter.GainFactor = 3;
            Assert.Empty(filter[nameof(Filter.GainFactor)]);
            Assert.Same(parameters, filter.FilterParameters);

            // W0²/(s² + W0·s/g + W0²): 0 dB far below, g (6 dB) and -90° at 500 Hz (the nearest
            // plotted point lies within 0.28 Hz, which moves the phase by up to 0.13°).
            filter.Frequency = 500;
            filter.GainFactor = 6;
            Assert.Empty(filter[nameof(Filter.GainFactor)]);
            Assert.Equal(0, filter.BodeMagnitude.YValues[0], 0.01);
            Assert.Equal(6, At(filter.BodeMagnitude, 500), 0.01);
            Assert.Equal(-90, At(filter.BodePhase, 500), 0.15);
        }

        [Fact]
        public void EqualizerCutFilter_BilinearCoefficients_AndACutOfGainFactorAtItsFrequency()
        {
            // 1000 Hz, -6 dB (g = 10^0.3), Q 1: z = 1 + g·K + K²; B = (1 + K + K²)/z = 0.794,
            // 2(K²-1)/z = -0.829, (1 - K + K²)/z = 0.379; A = 1, -0.829, (1 - g·K + K²)/z = 0.173.
            // Both sums are 0.344 already.
            var filter = new EqualizerCutFilter(1000, -6, 1);
            Assert.Equal(new[] { 0.794m, -0.829m, 0.379m }, filter.FilterParameters.B);
            Assert.Equal(new[] { 1m, -0.829m, 0.173m }, filter.FilterParameters.A);

            // (s² + W0·s/q + W0²)/(s² + g·W0·s/q + W0²): 1/g (-6 dB) with no phase at 500 Hz,
            // flat far from it.
            filter = new EqualizerCutFilter(500, -6, 1);
            Assert.Equal(-6, At(filter.BodeMagnitude, 500), 0.01);
            Assert.Equal(0, At(filter.BodePhase, 500), 0.1);
            Assert.Equal(0, filter.BodeMagnitude.YValues[0], 0.01);

            // Q 0 would divide by zero: no coefficients and nothing to plot.
            filter = new EqualizerCutFilter(500, -6, 0);
            Assert.All(filter.FilterParameters.A.Concat(filter.FilterParameters.B), c => Assert.Equal(0m, c));
            Assert.Equal(0, filter.BodeMagnitude.Count);
        }
    }
}
