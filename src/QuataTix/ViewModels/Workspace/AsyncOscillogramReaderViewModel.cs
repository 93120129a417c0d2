/*
 * Shows a saved asynchronous oscillogram read-only on top of the live oscilloscope view model. The
 * constructor takes the recorder rates and the signal list from the database's local cache.
 * Initialize must run after it, because it wraps the saved data in an oscillogram using those
 * lists, maps each channel code to a signal, and rebuilds the trigger, the X range and the logic
 * traces.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Abt.Controls.SciChart;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using Caliburn.Micro;
using Trigger = QuataTix.Models.BusinessLogic.Oscillography.Triggers.Trigger;

namespace QuataTix.ViewModels.Workspace
{
    /// <summary>
    /// Read-only view of a saved asynchronous oscillogram, built on the live oscilloscope view
    /// model.
    /// </summary>
    public class AsyncOscillogramReaderViewModel : AsyncOscilloscopeViewModel
    {
        public AsyncOscillogramReaderViewModel(IDatabaseContext db)
        {
            IsReadonlyMode = true;
            // Only rates the internal recorder offers, highest frequency first.
            RecordingFrequencies = db.SamplingRates
                .Local
                .Where(s => s.IsAsync)
                .OrderByDescending(s => s.Frequency)
                .ToList();
            OscilloscopeSignals = db.OscilloscopeSignals.Local.ToObservableCollection();
            SelectedSignals = new ObservableCollection<OscilloscopeSignal>();
            InitializeLogicAnalyzer(db);
        }

        public void Initialize(AsyncOscillogramData oscillogramData)
        {
            // Subscribing here keeps later response updates from the oscillogram flowing to this
            // view model.
            Oscillogram = new AsyncOscillogram(oscillogramData, RecordingFrequencies, OscilloscopeSignals);
            Oscillogram.ResponseUpdated += OnResponseUpdated;
            SelectedSignals = new ObservableCollection<OscilloscopeSignal>();
            // Selected signals follow channel order, one entry per saved channel code.
            foreach (int signal in oscillogramData.ChannelSignals)
            {
                // An unknown code falls back to the first signal; with an empty signal list, First
                // throws.
                SelectedSignals.Add(
                    OscilloscopeSignals.FirstOrDefault(sig => sig.IndexSW == signal)
                    ?? OscilloscopeSignals.First());
            }
            NotifyOfPropertyChange(() => SelectedSignals);

            InitializeTriggerSources();
            // The trigger is built after the trigger sources exist.
            CurrentTrigger = new Trigger(oscillogramData.Trigger, OscilloscopeSignals);

            // The X range ends at the time of the last sample in the first channel.
            XAxisRange = new DoubleRange(0,
                oscillogramData.ChannelsData
                    .First()
                    .Last().Time);

            // The logic traces are chart elements, so they are built on the UI thread.
            Execute.OnUIThread(() =>
            {
                if (Oscillogram.HaveLogicSignals)
                {
                    FillLogicSignalsSeriesName();
                }
                UpdateAvailableLogicSignals();
                RedrawLogicAnalyzer();
            });
            RaiseOscillogramReceived();
            VisualizeTrigger();
        }
    }
}
