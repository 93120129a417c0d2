/*
 * Holds the chart data and summary figures of a frequency response test result. Initialize fills
 * measured and fitted Bode magnitude and phase series over a shared frequency axis, sets the
 * visible frequency range, and copies bandwidth, phase crossover and both margins. Each figure has
 * an annotation text built from a localized format string and the value passed through
 * ToInvariantString(2). Those texts are re-announced when their own value changes and, through the
 * LocalizeDictionary subscription, whenever the localization state changes, so the captions follow
 * the selected language.
 */
using System.Linq;
using Abt.Controls.SciChart;
using Abt.Controls.SciChart.Model.DataSeries;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Testing.Result;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Workspace.TestResults
{
	public class FrequencyResponseResultViewModel : LocalizedScreen
	{
		private XyDataSeries<double, double> _bodeMagnitude;
		private XyDataSeries<double, double> _bodePhase;
		private DoubleRange _frequencyRange;

		private XyDataSeries<double, double> _bodeMagnitudeFitted;
		private XyDataSeries<double, double> _bodePhaseFitted;
		private double _bandwidth;
		private double _phaseCrossover;
		private double _phaseMargin;
		private double _amplitudeMargin;

		public FrequencyResponseResultViewModel()
		{
			// Format strings are read from the current culture on every get, so a language switch
			// only needs these notifications for the captions to be rebuilt.
			LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
			{
				NotifyOfPropertyChange(() => BandwidthAnnotationText);
				NotifyOfPropertyChange(() => PhaseCrossoverAnnotationText);
				NotifyOfPropertyChange(() => PhaseMarginAnnotationText);
				NotifyOfPropertyChange(() => AmplitudeMarginAnnotationText);
			};
		}
		public XyDataSeries<double, double> BodeMagnitude { get => _bodeMagnitude; set => Set(ref _bodeMagnitude, value); }

		public XyDataSeries<double, double> BodeMagnitudeFitted { get => _bodeMagnitudeFitted; set => Set(ref _bodeMagnitudeFitted, value); }

		public XyDataSeries<double, double> BodePhase { get => _bodePhase; set => Set(ref _bodePhase, value); }

		public XyDataSeries<double, double> BodePhaseFitted { get => _bodePhaseFitted; set => Set(ref _bodePhaseFitted, value); }


		public DoubleRange FrequencyRange
		{
			get => _frequencyRange;
			set
			{
				// Min is raised to at least 1 before storing: a range of 0.5..2000 becomes
				// 1..2000, while 10..2000 passes unchanged.
				value.Min = value.Min < 1 ? 1 : value.Min;
				Set(ref _frequencyRange, value);
			}
		}

		public double Bandwidth
		{
			get => _bandwidth;
			set
			{
				// Set returns true only when the stored value actually changed, so the caption is
				// re-announced only then.
				if (Set(ref _bandwidth, value))
				{
					NotifyOfPropertyChange(() => BandwidthAnnotationText);
				}
			}
		}

		public double PhaseCrossover
		{
			get => _phaseCrossover;
			set
			{
				if (Set(ref _phaseCrossover, value))
				{
					NotifyOfPropertyChange(() => PhaseCrossoverAnnotationText);
				}
			}
		}

		public double PhaseMargin
		{
			get => _phaseMargin;
			set
			{
				if (Set(ref _phaseMargin, value))
				{
					NotifyOfPropertyChange(() => PhaseMarginAnnotationText);
				}
			}
		}

		public double AmplitudeMargin
		{
			get => _amplitudeMargin;
			set
			{
				if (Set(ref _amplitudeMargin, value))
				{
					NotifyOfPropertyChange(() => AmplitudeMarginAnnotationText);
				}
			}
		}

		/// <summary>
		/// Computed on each read from the localized format and the current value, so they hold no
		/// state of their own.
		/// </summary>
		public string BandwidthAnnotationText => string.Format(LocExtension.GetLocalizedValue<string>("Tests_FrequencyResponse_BandwidthAnnotationFormat"), Bandwidth.ToInvariantString(2));
		public string PhaseMarginAnnotationText => string.Format(LocExtension.GetLocalizedValue<string>("Tests_FrequencyResponse_PhaseMarginAnnotationFormat"), PhaseMargin.ToInvariantString(2));
		public string PhaseCrossoverAnnotationText => string.Format(LocExtension.GetLocalizedValue<string>("Tests_FrequencyResponse_PhaseCrossoverAnnotationFormat"), PhaseCrossover.ToInvariantString(2));
		public string AmplitudeMarginAnnotationText => string.Format(LocExtension.GetLocalizedValue<string>("Tests_FrequencyResponse_AmplitudeMarginAnnotationFormat"), AmplitudeMargin.ToInvariantString(2));

		public void Initialize(FrequencyResponseResult testResult)
		{
			// A null result returns early and leaves the series and figures from the previous call
			// in place.
			if (testResult == null)
			{
				return;
			}
			//Init amplitude
			BodeMagnitude = new XyDataSeries<double, double>();
			// Each call builds new series objects instead of appending to old ones, so points from
			// a previous result never accumulate; amplitude values are paired with Frequency point
			// by point.
			BodeMagnitude.Append(testResult.Frequency, testResult.Amplitude);

			BodeMagnitudeFitted = new XyDataSeries<double, double>();
			BodeMagnitudeFitted.Append(testResult.Frequency, testResult.AmplitudeFitted);

			//Init phase
			BodePhase = new XyDataSeries<double, double>();
			BodePhase.Append(testResult.Frequency, testResult.Phase);

			BodePhaseFitted = new XyDataSeries<double, double>();
			BodePhaseFitted.Append(testResult.Frequency, testResult.PhaseFitted);

			// The range spans the first to the last frequency sample; First and Last throw on an
			// empty Frequency sequence, and the setter then clamps Min to 1.
			FrequencyRange = new DoubleRange(testResult.Frequency.First(), testResult.Frequency.Last());

			// Each setter re-announces its caption only when the value differs from the one
			// already shown.
			Bandwidth = testResult.Bandwidth;
			PhaseMargin = testResult.PhaseMargin;
			PhaseCrossover = testResult.PhaseCrossover;
			AmplitudeMargin = testResult.AmplitudeMargin;
		}
	}
}
