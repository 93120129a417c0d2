using System;
using System.Numerics;
using Abt.Controls.SciChart.Model.DataSeries;
using Caliburn.Micro;

namespace QuataTix.Models.BusinessLogic.Filters
{
    /// <summary>
    /// The boost counterpart of EqualizerCutFilter: the gain 10^(GainFactor/20) moves from the
    /// denominator to the numerator, so the peak at Frequency keeps the width QualityFactor gives.
    /// </summary>
    public sealed class EqualizerBoostFilter : Filter
    {
        public override int Type => 4;

        public EqualizerBoostFilter(decimal freq, decimal gain, decimal quality)
        {
            _frequency = freq;
            _gainFactor = gain;
            _qualityFactor = quality;
            Recalculate();
        }

        public EqualizerBoostFilter(Filter filter)
        {
            _frequency = filter.Frequency;
            _gainFactor = filter.GainFactor;
            _qualityFactor = filter.QualityFactor;
            Recalculate();
        }

        private decimal _g;
        private decimal _q;

        /// <summary>
        /// Bilinear transform of (s² + g·W0·s/q + W0²)/(s² + W0·s/q + W0²).
        /// </summary>
        protected override void Recalculate()
        {
            lock (this)
            {
                CalculateConstants();
                _q = QualityFactor;
                // At Frequency the response is _g: GainFactor 6 gives _g ≈ 1.995, about +6 dB.
                // GainFactor 0 gives _g = 1, so B equals A and the response is flat.
                _g = Convert.ToDecimal(System.Math.Pow(10, Convert.ToDouble(GainFactor) / 20));
                // QualityFactor 0 passes validation and would divide by zero, so the coefficients
                // are zeroed and the plots stay empty.
                if (_q != 0)
                {
                    var z = 1 + K / _q + K * K;
                    FilterParameters.B[0] = Decimal.Round((1 + _g * K / _q + K * K) / z, 3);
                    FilterParameters.B[1] = Decimal.Round(2 * (K * K - 1) / z, 3);
                    FilterParameters.B[2] = Decimal.Round((1 - _g * K / _q + K * K) / z, 3);
                    FilterParameters.A[0] = 1m;
                    FilterParameters.A[1] = Decimal.Round(2 * (K * K - 1) / z, 3);
                    FilterParameters.A[2] = Decimal.Round((1 - K / _q + K * K) / z, 3);
                }
                else
                    AnnihilateFilterParameters();
                EquateCoefficients();
                NotifyOfPropertyChange(() => FilterParameters);
                Redraw();
            }
        }

        protected override void Redraw()
        {
            BodePhase = new XyDataSeries<double, double>();
            BodeMagnitude = new XyDataSeries<double, double>();
            if (_q == 0)
                return;
            // Plots the analog prototype at s = jω, with fpk and fmk as its real and imaginary
            // parts, not the rounded coefficients.
            var q = Convert.ToDouble(_q);
            var g = Convert.ToDouble(_g);
            // From 10 Hz up to WiLimit, in steps that grow with the frequency.
            for (var i = 20 * System.Math.PI; i <= WiLimit; i += System.Math.Log10(i))
            {
                var a = W0 * W0 - i * i;
                var b = a * a + W0 * W0 / (q * q) * (i * i);
                var fpk = (a * a + W0 * W0 * g / (q * q) * (i * i)) / b;
                var fmk = W0 * (g - 1) / q * i * a / b;
                var hf = new Complex(fpk, fmk);
                _bodePhase.Append(i / (2 * System.Math.PI), hf.Phase * 180 / System.Math.PI);
                _bodeMagnitude.Append(i / (2 * System.Math.PI), 20 * System.Math.Log10(hf.Magnitude));
            }
            NotifyOfPropertyChange(() => BodeMagnitude);
            NotifyOfPropertyChange(() => BodePhase);
        }
    }
}
