/*
 * Opens a saved synchronous oscillogram in a read-only oscilloscope view. The constructor loads
 * the signal catalogue and the sampling rates. Initialize then builds the oscillogram, restores
 * the channel signals, sets the time range, raises OscillogramReceived on the UI thread, and
 * finally assigns the data.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Abt.Controls.SciChart;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using Caliburn.Micro;

namespace QuataTix.ViewModels.Workspace
{
    public class SyncOscillogramReaderViewModel: SyncOscilloscopeViewModel
    {
        public SyncOscillogramReaderViewModel(IDatabaseContext db)
        {
            IsReadonlyMode = true;
            OscilloscopeSignals = db.OscilloscopeSignals.Local.ToObservableCollection();
            // Sampling rates are sorted highest frequency first before being passed to
            // SyncOscillogram.
            MonitoredFrequencies = db.SamplingRates
                .Local
                .OrderByDescending(s => s.Frequency)
                .ToList();
            SelectedSignals = new ObservableCollection<OscilloscopeSignal>();
            PseudoFifo = false;
            _useLogarithmicAxis = false;
        }

        public void Initialize(SyncOscillogramData oscillogramData)
        {
            Oscillogram = new SyncOscillogram(oscillogramData, MonitoredFrequencies);
            SelectedSignals = new ObservableCollection<OscilloscopeSignal>();
            // Each channel's stored signal number is matched against IndexSW. An unknown number
            // falls back to the first catalogue signal, and First throws if the catalogue is
            // empty.
            foreach (int signal in oscillogramData.ChannelSignals)
            {
                SelectedSignals.Add(
                    OscilloscopeSignals.FirstOrDefault(sig => sig.IndexSW == signal)
                    ?? OscilloscopeSignals.First()    
                );
            }
            NotifyOfPropertyChange(() => SelectedSignals);
            
            // The X range runs from 0 to the Time of the last sample in the first channel; for
            // example, 0 to 2.5 when that sample's Time is 2.5.
            XAxisRange = new DoubleRange(0,
                oscillogramData.ChannelsData
                    .First()
                    .Last().Time);
            // The callback runs on the UI thread before Data is assigned. A null
            // OscillogramReceived would fail when invoked.
            Execute.OnUIThread(OscillogramReceived);
            Oscillogram.Data = oscillogramData;
        }

        internal Action OscillogramReceived;
    }
}
