/*
 * Models a second-order band filter whose response at the center frequency is GainFactor in dB. It
 * turns frequency, gain and quality into digital coefficients rounded to three places through K
 * from the base class. It then plots the analog magnitude and phase from 10 Hz to 1000 Hz. A
 * quality of 0 yields all-zero coefficients and empty plots.
 */
using System;
using System.Numerics;
using Abt.Controls.SciChart.Model.DataSeries;
using Caliburn.Micro;

namespace QuataTix.Models.BusinessLogic.Filters
{
    public sealed class EqualizerCutFilter : Filter
    {
        public override int Type => 3;

        public EqualizerCutFilter(decimal freq, decimal gain, decimal quality)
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
        public EqualizerCutFilter(Filter filter)
        {
            _frequency = filter.Frequency;
            _gainFactor = filter.GainFactor;
            _qualityFactor = filter.QualityFactor;
            Recalculate();
        }

        private decimal _g;
        private decimal _q;

        protected override void Recalculate()
        {
            // Locking the instance keeps two recalculations from interleaving their writes to the
            // coefficient arrays and the plot series.
            lock (this)
            {
                CalculateConstants();
                _q = QualityFactor;
                // _g is 10^(-gain/20), so a gain of 20 gives 0.1 and the center level 1/_g is 10,
                // which is +20 dB.
                _g = Convert.ToDecimal(System.Math.Pow(10, -Convert.ToDouble(GainFactor) / 20));
                // Every coefficient divides by _q, so a quality of 0 takes the zeroing branch
                // instead.
                if (_q != 0)
                {
                    // Dividing by z scales the denominator so that its leading term is 1, which is
                    // why A[0] is set to exactly 1.
                    var z = 1 + _g * K / _q + K * K;
                    FilterParameters.B[0] = Decimal.Round((1 + K / _q + K * K) / z, 3);
                    FilterParameters.B[1] = Decimal.Round(2 * (K * K - 1) / z, 3);
                    FilterParameters.B[2] = Decimal.Round((1 - K / _q + K * K) / z, 3);
                    FilterParameters.A[0] = 1m;
                    FilterParameters.A[1] = Decimal.Round(2 * (K * K - 1) / z, 3);
                    FilterParameters.A[2] = Decimal.Round((1 - _g * K / _q + K * K) / z, 3);
                }
                else
                    AnnihilateFilterParameters();
                // Runs after rounding, so the small drift that rounding adds to the coefficient
                // sums is folded into A[1].
                EquateCoefficients();
                NotifyOfPropertyChange(() => FilterParameters);
                Redraw();
            }
        }

        protected override void Redraw()
        {
            // New series are assigned through the setters, which notify bound charts of the new
            // instances; the loop then appends to the backing fields.
            BodePhase = new XyDataSeries<double, double>();
            BodeMagnitude = new XyDataSeries<double, double>();
            if (_q == 0)
                return;
            var q = Convert.ToDouble(_q);
            var g = Convert.ToDouble(_g);
            //Ограничение Natural-Scale сверху ВЧ частотой квантования
            for (var i = 20 * System.Math.PI; i <= WiLimit; i += System.Math.Log10(i))
            {
                // i is in rad/s, from 20π (10 Hz) up to WiLimit, with a step of log10(i): about
                // 1.8 at the start and 3.8 near the end. a is zero at i = W0, where fpk becomes
                // 1/g and fmk becomes 0, so the plotted peak is GainFactor dB.
                var a = W0 * W0 - i * i;
                var b = a * a + W0 * W0 * (g * g) / (q * q) * (i * i);
                var fpk = (a * a + W0 * W0 * g / (q * q) * (i * i)) / b;
                var fmk = W0 * (1 - g) / q * i * a / b;
                var hf = new Complex(fpk, fmk);
                // X is converted to Hz, phase to degrees and magnitude to dB.
                _bodePhase.Append(i / (2 * System.Math.PI), hf.Phase * 180 / System.Math.PI);
                _bodeMagnitude.Append(i / (2 * System.Math.PI), 20 * System.Math.Log10(hf.Magnitude));
            }
            NotifyOfPropertyChange(() => BodeMagnitude);
            NotifyOfPropertyChange(() => BodePhase);
        }
    }
}
