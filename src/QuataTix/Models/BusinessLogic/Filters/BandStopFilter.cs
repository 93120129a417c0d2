using System;
using System.Numerics;
using Abt.Controls.SciChart.Model.DataSeries;
using Caliburn.Micro;

namespace QuataTix.Models.BusinessLogic.Filters
{
    /// <summary>
    /// Notch at Frequency whose width is set by QualityFactor; GainFactor is not used, the depth at
    /// Frequency is unlimited.
    /// </summary>
    public sealed class BandStopFilter : Filter
    {
        public override int Type => 2;

        public BandStopFilter(decimal freq, decimal gain, decimal quality)
        {
            _frequency = freq;
            _gainFactor = gain;
            _qualityFactor = quality;
            Recalculate();
        }

        public BandStopFilter(Filter filter)
        {
            _frequency = filter.Frequency;
            _gainFactor = filter.GainFactor;
            _qualityFactor = filter.QualityFactor;
            Recalculate();
        }

        private decimal _q;

        /// <summary>
        /// Bilinear transform of (s² + W0²)/(s² + W0·s/q + W0²): B = [1 + K², 2(K² − 1), 1 + K²]/z,
        /// A = [1, 2(K² − 1)/z, (1 − K/q + K²)/z] with z = 1 + K/q + K².
        /// </summary>
        protected override void Recalculate()
        {
            lock (this)
            {
                CalculateConstants();
                _q = QualityFactor;
                // QualityFactor 0 passes validation and would divide by zero, so the coefficients
                // are zeroed and the plots stay empty, as in EqualizerCutFilter.
                if (_q != 0)
                {
                    var z = 1 + K / _q + K * K;
                    FilterParameters.B[0] = Decimal.Round((1 + K * K) / z, 3);
                    FilterParameters.B[1] = Decimal.Round(2 * (K * K - 1) / z, 3);
                    FilterParameters.B[2] = Decimal.Round((1 + K * K) / z, 3);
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
            // Plots (W0² − ω²)/(W0² − ω² + j·W0·ω/q), with fpk and fmk as its real and imaginary
            // parts; the magnitude falls to zero at ω = W0.
            var q = Convert.ToDouble(_q);
            // From 10 Hz up to WiLimit, in steps that grow with the frequency.
            for (var i = 20 * System.Math.PI; i <= WiLimit; i += System.Math.Log10(i))
            {
                var a = W0 * W0 - i * i;
                var b = a * a + W0 * W0 / (q * q) * (i * i);
                var fpk = a * a / b;
                var fmk = -(W0 / q * i * a) / b;
                var hf = new Complex(fpk, fmk);
                _bodePhase.Append(i / (2 * System.Math.PI), hf.Phase * 180 / System.Math.PI);
                _bodeMagnitude.Append(i / (2 * System.Math.PI), 20 * System.Math.Log10(hf.Magnitude));
            }
            NotifyOfPropertyChange(() => BodeMagnitude);
            NotifyOfPropertyChange(() => BodePhase);
        }
    }
}
