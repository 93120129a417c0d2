/*
 * Pass-through filter. Every constructor fixes frequency 1, quality 1 and gain 0 and sets B =
 * 1,0,0 and A = 1,0,0, so the output equals the input. Its Bode series are left empty.
 */
using Abt.Controls.SciChart.Model.DataSeries;
using Caliburn.Micro;

namespace QuataTix.Models.BusinessLogic.Filters
{
    public sealed class NoneFilter : Filter
    {
        public NoneFilter()
        {
            _frequency = 1;
            _qualityFactor = 1;
            _gainFactor = 0;
            Recalculate();
        }

        /// <summary>
        /// The arguments are ignored; the same fixed settings as the parameterless constructor
        /// apply.
        /// </summary>
        public NoneFilter(decimal freq, decimal gain, decimal quality)
        {
            _frequency = 1;
            _qualityFactor = 1;
            _gainFactor = 0;
            Recalculate();
        }

        /// <summary>
        /// The source filter's settings are ignored; the same fixed settings apply.
        /// </summary>
        public NoneFilter(Filter filter)
        {
            _frequency = 1;
            _qualityFactor = 1;
            _gainFactor = 0;
            Recalculate();
        }

        public override int Type => 0;

        protected override void Recalculate()
        {
            lock (this)
            {
                CalculateConstants();
                FilterParameters.B[0] = 1;
                FilterParameters.B[1] = 0;
                FilterParameters.B[2] = 0;
                FilterParameters.A[0] = 1;
                FilterParameters.A[1] = 0;
                FilterParameters.A[2] = 0;
                // EquateCoefficients is not needed, because both coefficient sums are already 1.
                NotifyOfPropertyChange(() => FilterParameters);
                Redraw();
            }
        }

        protected override void Redraw()
        {
            // Only fresh empty series are assigned, so the charts show nothing for this filter.
            BodePhase = new XyDataSeries<double, double>();
            BodeMagnitude = new XyDataSeries<double, double>();
        }
    }
}
