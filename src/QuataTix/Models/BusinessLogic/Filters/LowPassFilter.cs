/*
 * Models a second-order low-pass filter. Its coefficients come from frequency and gain in dB
 * through the bilinear-transform term K from the base class, rounded to three places and then
 * balanced. It plots the analog response from 10 Hz to 1000 Hz. QualityFactor is validated by the
 * base class but not used here; _g sets the damping in its place.
 */
using System;
using System.Numerics;
using Abt.Controls.SciChart.Model.DataSeries;
using Caliburn.Micro;

namespace QuataTix.Models.BusinessLogic.Filters
{
    public sealed class LowPassFilter : Filter
    {
        public override int Type => 1;

        public LowPassFilter(decimal freq, decimal gain, decimal quality)
        {
            _frequency = freq;
            _gainFactor = gain;
            _qualityFactor = quality;
            Recalculate();
        }

        /// <summary>
        /// Copies the three settings from any Filter subclass and rebuilds the coefficients and
        /// plots for this type.
        /// </summary>
        public LowPassFilter(Filter filter)
        {
            _frequency = filter.Frequency;
            _gainFactor = filter.GainFactor;
            _qualityFactor = filter.QualityFactor;
            Recalculate();
        }

        private decimal _g;

        protected override void Recalculate()
        {
            lock (this)
            {
                CalculateConstants();
                // _g = 10^(gain/20) takes the place of Q: gain 0 gives 1 and gain 6 gives about 2,
                // which raises the peak at the corner, where the analog magnitude equals _g.
                _g = Convert.ToDecimal(System.Math.Pow(10, Convert.ToDouble(GainFactor) / 20));
                // With f = 1000 and gain 0, K ≈ 0.414 and z ≈ 1.586, giving B ≈ 0.108, 0.216,
                // 0.108, A1 ≈ -1.045 and A2 ≈ 0.478.
                var z = 1 + K / _g + K * K;
                FilterParameters.B[0] = Decimal.Round(K * K / z, 3);
                FilterParameters.B[1] = Decimal.Round(2 * K * K / z, 3);
                FilterParameters.B[2] = Decimal.Round(K * K / z, 3);
                FilterParameters.A[0] = 1;
                FilterParameters.A[1] = Decimal.Round(2 * (K * K - 1) / z, 3);
                FilterParameters.A[2] = Decimal.Round((1 - K / _g + K * K) / z, 3);
                // In that example sum(B) = 0.432 and sum(A) = 0.433, so A[1] moves from -1.045 to
                // -1.046.
                EquateCoefficients();
                NotifyOfPropertyChange(() => FilterParameters);
                Redraw();
            }
        }

        protected override void Redraw()
        {
            BodePhase = new XyDataSeries<double, double>();
            BodeMagnitude = new XyDataSeries<double, double>();
            var g = Convert.ToDouble(_g);
            //Ограничение Natural-Scale сверху ВЧ частотой квантования
            for (var i = 20 * System.Math.PI; i <= WiLimit; i += System.Math.Log10(i))
            {
                // a is |W0² - i² + j·W0·i/g|², and fpk and fmk are the real and imaginary parts of
                // W0² divided by that complex denominator, so at i = W0 the phase is -90°.
                var a = (W0 * W0 - i * i) * (W0 * W0 - i * i) + W0 * i / g * (W0 * i / g);
                var fpk = W0 * W0 * (W0 * W0 - i * i) / a;
                var fmk = -(W0 * W0 * W0 * (i / g)) / a;
                var hf = new Complex(fpk, fmk);
                // The X value is converted from rad/s to Hz, the phase to degrees and the
                // magnitude to dB.
                _bodePhase.Append(i / System.Math.PI / 2, hf.Phase * 180 / System.Math.PI);
                _bodeMagnitude.Append(i / System.Math.PI / 2, 20 * System.Math.Log10(hf.Magnitude));
            }
            NotifyOfPropertyChange(() => BodeMagnitude);
            NotifyOfPropertyChange(() => BodePhase);
        }
    }
}
