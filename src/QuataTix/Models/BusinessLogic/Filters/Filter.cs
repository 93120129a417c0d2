/*
 * Base class for the filter models. It holds frequency, gain and quality, checks them through
 * IDataErrorInfo, and leaves coefficients and Bode plots to each subclass. Setting a property does
 * not recalculate by itself. The indexer, queried per property as WPF bindings do for
 * IDataErrorInfo, calls the subclass's Recalculate. That method calls CalculateConstants, fills
 * FilterParameters, usually calls EquateCoefficients and then Redraw.
 */
using System;
using System.ComponentModel;
using System.Numerics;
using QuataTix.Models.BusinessLogic.Extensions;
using Abt.Controls.SciChart.Model.DataSeries;
using Caliburn.Micro;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Filters
{
    public abstract class Filter : PropertyChangedBase, IDataErrorInfo
    {
        /// <summary>
        /// Numeric filter kind; the shown subclasses use 0 for none, 1 for low pass and 3 for the
        /// equalizer.
        /// </summary>
        public abstract int Type { get; }

        /// <summary>
        /// Subclass constructors write these fields directly, which skips change notification and
        /// validation.
        /// </summary>
        protected decimal _frequency;
        protected decimal _gainFactor;
        protected decimal _qualityFactor;
        protected XyDataSeries<double, double> _bodeMagnitude;
        protected XyDataSeries<double, double> _bodePhase;
        /// <summary>
        /// Upper end of the Bode sweep in rad/s, 2000π, which is 1000 Hz.
        /// </summary>
        protected const double WiLimit = 2000 * System.Math.PI;
        protected FilterParameters _filterParameters;
        protected abstract void Recalculate();
        protected abstract void Redraw();
        /// <summary>
        /// OmegaTs, K and W0 are set only by CalculateConstants and read by the subclasses'
        /// Recalculate and Redraw.
        /// </summary>
        protected decimal OmegaTs { get; set; }
        protected decimal K { get; set; }
        protected double W0 { get; set; }

        public decimal Frequency
        {
            get => _frequency;
            set => Set(ref _frequency, value);
        }

        public XyDataSeries<double, double> BodeMagnitude
        {
            get => _bodeMagnitude;
            protected set => Set(ref _bodeMagnitude, value);
        }

        public XyDataSeries<double, double> BodePhase
        {
            get => _bodePhase;
            protected set => Set(ref _bodePhase, value);
        }
        public decimal GainFactor
        {
            get => _gainFactor;
            set => Set(ref _gainFactor, value);
        }

        public decimal QualityFactor
        {
            get => _qualityFactor;
            set => Set(ref _qualityFactor, value);
        }

        public FilterParameters FilterParameters
        {
            get => _filterParameters;
            set => Set(ref _filterParameters, value);
        }

        /// <summary>
        /// Holds only the last message from the indexer, because every query first clears it, so
        /// HasErrors reflects the most recently checked property.
        /// </summary>
        private string _error = string.Empty;
        public bool HasErrors => _error != string.Empty;

        /// <summary>
        /// The ranges and steps the indexer checks, met by all three values at once.
        /// </summary>
        private bool AreValuesValid =>
            Frequency >= 1 && Frequency <= 2000 && Frequency % 1 == 0 &&
            GainFactor >= -60 && GainFactor <= 60 && GainFactor % 0.01m == 0 &&
            QualityFactor >= 0 && QualityFactor <= 100 && QualityFactor % 0.01m == 0;

        /// <summary>
        /// A value inside its range and step triggers Recalculate while the other two are valid as
        /// well. A rejected value keeps the previous coefficients and plots.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                _error = string.Empty;
                switch (columnName)
                {
                    case nameof(Frequency):
                        // Accepts whole numbers from 1 to 2000; 1500.5 is in range but gets the
                        // step message with step 1.
                        if (Frequency < 1 || Frequency > 2000)
                            _error = string.Format(LocExtension.GetLocalizedValue<string>("Parameter_DataErrorInfoMinMaxValue"), 1, 2000);
                        else if (Frequency % 1 != 0)
                            _error = string.Format(LocExtension.GetLocalizedValue<string>("Parameter_DataErrorInfoScaleError"), 1);
                        else if (AreValuesValid)
                            Recalculate();
                        break;
                    case nameof(GainFactor):
                        // Accepts -60 to 60 in steps of 0.01; 3.005 is rejected, while 3.01 may
                        // trigger Recalculate.
                        if (GainFactor < -60 || GainFactor > 60)
                            _error = string.Format(LocExtension.GetLocalizedValue<string>("Parameter_DataErrorInfoMinMaxValue"), -60, 60);
                        else if (GainFactor % 0.01m != 0)
                            _error = string.Format(LocExtension.GetLocalizedValue<string>("Parameter_DataErrorInfoScaleError"), (0.01m).ToInvariantString());
                        else if (AreValuesValid)
                            Recalculate();
                        break;
                    case nameof(QualityFactor):
                        // Accepts 0 to 100 in steps of 0.01; 0 passes, and subclasses must handle
                        // it because the equalizer divides by quality.
                        if (QualityFactor < 0 || QualityFactor > 100)
                            _error = string.Format(LocExtension.GetLocalizedValue<string>("Parameter_DataErrorInfoMinMaxValue"), 0, 100);
                        else if (QualityFactor % 0.01m != 0)
                            _error = string.Format(LocExtension.GetLocalizedValue<string>("Parameter_DataErrorInfoScaleError"), (0.01m).ToInvariantString());
                        else if (AreValuesValid)
                            Recalculate();
                        break;
                    default:
                        break;
                }
                return _error;
            }
        }

        /// <summary>
        /// Never assigned, so it stays null; errors are reported per property through the indexer.
        /// </summary>
        public string Error { get; }

        protected void CalculateConstants()
        {
            // Creates a new FilterParameters with zeroed three-element arrays on every call, so
            // holders of the previous instance keep the old coefficients.
            FilterParameters = new FilterParameters { A = new decimal[3], B = new decimal[3] };
            // OmegaTs = 2πf/8000, K = tan(OmegaTs/2) is the bilinear-transform prewarp term, and
            // W0 is the analog angular frequency. For f = 1000 this gives OmegaTs ≈ 0.785, K ≈
            // 0.414 and W0 ≈ 6283.
            OmegaTs = Convert.ToDecimal(2 * System.Math.PI) * Frequency / 8000;
            K = Convert.ToDecimal(System.Math.Tan(Convert.ToDouble(OmegaTs) / 2));
            W0 = 2 * System.Math.PI * Convert.ToDouble(Frequency);
        }

        /// <summary>
        /// Adds sum(B) - sum(A) to A[1], after which sum(A) equals sum(B) and the DC gain
        /// sum(B)/sum(A) is exactly 1. For example, B summing to 0.801 and A to 0.800 moves A[1] by
        /// +0.001.
        /// </summary>
        protected void EquateCoefficients() => FilterParameters.A[1] += FilterParameters.B[0] + FilterParameters.B[1] + FilterParameters.B[2] - FilterParameters.A[0] - FilterParameters.A[1] - FilterParameters.A[2];

        /// <summary>
        /// Zeroes all six coefficients in the current arrays; the equalizer uses this when quality
        /// is 0.
        /// </summary>
        protected void AnnihilateFilterParameters()
        {
            FilterParameters.B[0] = default;
            FilterParameters.B[1] = default;
            FilterParameters.B[2] = default;
            FilterParameters.A[0] = default;
            FilterParameters.A[1] = default;
            FilterParameters.A[2] = default;
        }
    }
}
