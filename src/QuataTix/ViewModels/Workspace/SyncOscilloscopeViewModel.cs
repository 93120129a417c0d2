/*
 * Runs a two-channel synchronous oscilloscope: it sets the drive's sampling frequency and channel
 * signals, starts monitoring, turns incoming packets of raw 16-bit samples into time-stamped
 * points on two series, and saves results as images or data files. Drive events arrive off the UI
 * thread; OnDataReceived draws each packet and restarts a 500 ms one-shot timer, so
 * OnLastDataReceived fires only once packets stop, then ends the run, flushes responses and
 * snapshots the data via PreSave. A movable response window of power-of-two length over channel 0
 * feeds the Bode response calculation; setters flag it under _lockObject and a background poller
 * recomputes it while the area is open. If the drive refuses a setting, ActualizeOscilloscope
 * reloads the selection from the drive.
 */
using Abt.Controls.SciChart;
using Abt.Controls.SciChart.Common.Extensions;
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals;
using QuataTix.Events;
using QuataTix.Infrastructure;
using QuataTix.Models;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Helpers;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Windows;
using QuataTix.Views.Workspace;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Caliburn.Micro;
using NLog;
using MathNet.Numerics;
using WPFLocalizeExtension.Extensions;
using LogManager = NLog.LogManager;

namespace QuataTix.ViewModels.Workspace
{
    /// <summary>
    /// Builds on OscilloscopeBaseViewModel, which supplies _drive, _xaxisRange, DeltaX, IsStarted,
    /// IsReadonlyMode and the signal collections used here.
    /// </summary>
    public class SyncOscilloscopeViewModel : OscilloscopeBaseViewModel, IOscilloscope
    {
        /// <summary>
        /// One named logger for all instances: Error for failed saves, Warn for append failures,
        /// Debug for start, stop and parameter changes.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetLogger("SyncOscilloscope");

        /// <summary>
        /// Copy of the drive's MDFRQ parameter; UpdateFrequency writes the selected sync code into
        /// its Value and sends it to the drive.
        /// </summary>
        private Parameter _monitoredFrequency;
        /// <summary>
        /// Y range of the Bode magnitude chart; it stays 0..10 until the magnitude series has
        /// values, because the setter drops assignments before that.
        /// </summary>
        private DoubleRange _responseRange = new DoubleRange(0, 10);

        /// <summary>
        /// Guards _needUpdateResponse, which UI-side setters write and the poller thread reads.
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// One-shot 500 ms timer that each data packet restarts; when it elapses, the transfer has
        /// ended. StartOscilloscope creates a new one for each run.
        /// </summary>
        private volatile System.Timers.Timer _dataTransferringTimer;
        /// <summary>
        /// True during a run; it makes DrawData slide the X window to follow the newest sample.
        /// </summary>
        private bool _pseudoFifo;

        private SyncOscillogram _oscillogram;

        /// <summary>
        /// Start of the response window in seconds; the ResponseAreaX1 setter always snaps it to a
        /// sample time.
        /// </summary>
        private double _responseAreaX1;
        /// <summary>
        /// Sample index matching _responseAreaX1; it is passed with _responsePointsCount to the
        /// response calculation.
        /// </summary>
        private int _responseStartPosition;
        private int _responsePointsCount;
        private bool _isResponseAreaOpen;
        /// <summary>
        /// Marks the current poller; an older poller thread exits once this no longer points to it.
        /// </summary>
        private Thread _responseUpdaterThread;

        protected bool _useLogarithmicAxis;

        /// <summary>
        /// Exponent for the run length limit: 14 gives MaxPoints = 2^14 = 16384 samples per
        /// channel.
        /// </summary>
        private int _stopAfterExp = 14;
        
        /// <summary>
        /// Set when the window moves or resizes; UpdateResponseArea reads it and clears it.
        /// </summary>
        private bool _needUpdateResponse;
        /// <summary>
        /// False while ActualizeOscilloscope reloads the selection from the drive, so the selection
        /// handlers don't write back to the drive during that reload.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Sync-capable sampling rates are sorted from highest to lowest frequency, so index 0 is
        /// the fastest; ActualizeOscilloscope falls back to it.
        /// </summary>
        public SyncOscilloscopeViewModel(IDrive drive, QuataTix.Infrastructure.IDatabaseContext db)
        {
            _drive = drive;
            Oscillogram = new SyncOscillogram();
            // This must be cleared before ActualizeOscilloscope, which returns early in read-only
            // mode.
            IsReadonlyMode = false;
            OscilloscopeSignals = db.OscilloscopeSignals.Local.ToObservableCollection();
            // Two references to one default signal fill both channel slots until
            // ActualizeOscilloscope replaces the collection with the drive's current MDTYP1 and
            // MDTYP2 signals.
            SelectedSignals = new ObservableCollection<OscilloscopeSignal>(Enumerable.Repeat(new OscilloscopeSignal(), 2));
            MonitoredFrequencies = db.SamplingRates.Local.Where(s => s.IsSync).OrderByDescending(s => s.Frequency).ToList();

            ActualizeOscilloscope();

            UseLogarithmicAxis = false;

            // OnDriveDeactivated removes every handler subscribed here.
            _drive.Synchronized += OnDriveUpdated;
            _drive.DataReceived += OnDataReceived;
            _drive.DataTransferStarted += OnDataTransferringStarted;
            _drive.Deactivated += OnDriveDeactivated;
            _drive.ConnectionStatusChanged += OnConnectionClosed;
        }

        /// <summary>
        /// Leaves _drive, the oscillogram and the collections unassigned for derived types; only
        /// the field initializers apply.
        /// </summary>
        protected SyncOscilloscopeViewModel()
        {
        }

        /// <summary>
        /// Sample spacing in seconds, taken as the second X value of channel 0. DrawData places
        /// samples at DataIndex / frequency, so if the first sample is at 0 this equals
        /// 1/frequency, e.g. 0.000125 s at 8000 Hz. It returns 0 without an oscillogram and
        /// otherwise needs at least two points.
        /// </summary>
        private double Step
        {
            get => _oscillogram?.ChannelsData[0].XValues[1] ?? 0;
        }

        public DoubleRange ResponseRange
        {
            get => _responseRange;
            set
            {
                // An assignment made before the magnitude series has data is dropped, though the
                // change notification below still fires.
                if (Oscillogram.BodeMagnitude.HasValues)
                {
                    var delta = Oscillogram.BodeMagnitude.XValues[1];

                    // On a log axis, a minimum below the first frequency step is raised to the
                    // largest power of ten under that step. For delta = 0.05, i = 0 and 1 fail (1,
                    // 0.1) and i = 2 sets Min to 0.01. If delta is 1e-9 or less, no i matches and
                    // Min stays as it is.
                    if (UseLogarithmicAxis && value.Min < delta)
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            if (delta > 1 / Math.Pow(10, i))
                            {
                                value.Min = 1 / Math.Pow(10, i);
                                break;
                            }
                        }
                    }

                    _responseRange = value;
                }
                
                NotifyOfPropertyChange(() => ResponseRange);
            }
        }

        public bool UseLogarithmicAxis
        {
            get => _useLogarithmicAxis;
            set
            {
                // Switching the scale resets the minimum to 0.0001 for log or 0 for linear and
                // keeps the maximum; the ResponseRange setter may then raise the log minimum
                // further.
                if (Set(ref _useLogarithmicAxis, value))
                    this.ResponseRange = _useLogarithmicAxis
                            ? new DoubleRange(0.0001, ResponseRange.Max)
                            : new DoubleRange(0, ResponseRange.Max);
            }
        }

        public Parameter MonitoredFrequency
        {
            get => _monitoredFrequency;
            set => Set(ref _monitoredFrequency, value);
        }

        public List<SamplingRate> MonitoredFrequencies { get; set; }
        
        public bool PseudoFifo
        {
            get => _pseudoFifo;
            set => Set(ref _pseudoFifo, value);
        }

        public override DoubleRange XAxisRange
        {
            get => _xaxisRange;
            set
            {
                if (Set(ref _xaxisRange, value))
                {
                    // The DeltaX label is the range width rounded to three decimals in the
                    // invariant culture; 5.0004 shows as "5".
                    DeltaX = Math.Round(_xaxisRange.Diff, 3).ToString(CultureInfo.InvariantCulture);

                    if (IsResponseAreaOpen)
                    {
                        // Refits the response window so it stays inside the new visible range.
                        RecalculateResponseAreaRange();
                    }
                }
            }
        }

        public SyncOscillogram Oscillogram
        {
            get => _oscillogram;
            set => Set(ref _oscillogram, value);
        }

        /// <summary>
        /// Clamps the requested start so the whole window of ResponsePointsCount samples lies
        /// inside XAxisRange, then snaps it to the nearest sample.
        /// </summary>
        public double ResponseAreaX1
        {
            get => _responseAreaX1;
            set
            {
                var x1 = _responseAreaX1;
                var x2 = ResponseAreaX2;

                // Example with Step 0.001 s, 1024 points and range 0..5: a request of 4.5 would
                // end at 5.523, so the start becomes 5 - 1.023 = 3.977. A request at or below 0
                // becomes 0.
                if (value > XAxisRange.Min)
                {
                    if (value + (ResponsePointsCount - 1) * this.Step <= XAxisRange.Max)
                    {
                        _responseAreaX1 = value;
                    }
                    else
                    {
                        _responseAreaX1 = XAxisRange.Max - (ResponsePointsCount - 1) * this.Step;
                    }
                }
                else
                {
                    _responseAreaX1 = XAxisRange.Min;
                }

                _responseStartPosition = Oscillogram.ChannelsData[0].FindIndex(_responseAreaX1, SearchMode.Nearest);
                // Snapping multiplies the found index by Step, which assumes channel 0's X values
                // start at 0.
                _responseAreaX1 = _responseStartPosition * Step;

                // x1 and x2 hold the old bounds. A recalculation is flagged only if both moved by
                // more than 1e-5 s; the ResponsePointsCount setter flags a change in point count
                // alone.
                if (Math.Abs(x1 - _responseAreaX1) > 1E-5 && Math.Abs(x2 - ResponseAreaX2) > 1E-5)
                {
                    lock (_lockObject)
                    {
                        _needUpdateResponse = true;
                    }
                }

                NotifyOfPropertyChange(() => ResponseAreaX1);
                NotifyOfPropertyChange(() => ResponseAreaX2);
            }
        }

        public double ResponseAreaX2
        {
            // End of the window, derived from the start and the point count.
            get => _responseAreaX1 + (ResponsePointsCount - 1) * Step;
            set
            {
                // The assigned value is discarded and only a change notification is raised, so the
                // end always follows from ResponseAreaX1.
                NotifyOfPropertyChange(() => ResponseAreaX2);
            }
        }

        public bool IsResponseAreaOpen
        {
            get => _isResponseAreaOpen;
            set
            {
                if (value == _isResponseAreaOpen)
                    return;

                // Opening subscribes to response updates, zooms the oscillogram to its full X
                // extent and starts a poller. Closing only unsubscribes; the poller stops by
                // itself because it checks this flag. Both cases refit the window to the current
                // range.
                _isResponseAreaOpen = value;

                if (value)
                {
                    this.Oscillogram.ResponseUpdated += this.OnResponseUpdated;
                    if (this.GetView() is SyncOscilloscopeView view)
                    {
                        view.Oscillo?.ViewportManager.ZoomExtentsX();
                    }

                    // A new poller thread is started each time the area opens; the previous one
                    // exits on its next check, since it is no longer the current poller.
                    var thread = new Thread(this.UpdateResponseArea)
                    {
                        IsBackground = true,
                        Name = "SyncResponseUpdaterThread",
                        Priority = ThreadPriority.BelowNormal
                    };
                    _responseUpdaterThread = thread;
                    thread.Start();
                }
                else
                {
                    this.Oscillogram.ResponseUpdated -= this.OnResponseUpdated;
                }

                NotifyOfPropertyChange(() => IsResponseAreaOpen);
                this.RecalculateResponseAreaRange();
            }
        }

        /// <summary>
        /// Run length limit: 2 raised to StopAfterExp.
        /// </summary>
        private int MaxPoints => MathNet.Numerics.Euclid.PowerOfTwo(StopAfterExp);

        public int StopAfterExp
        {
            get => _stopAfterExp;

            set
            {
                if (Set(ref _stopAfterExp, value))
                {
                    NotifyOfPropertyChange(() => StopAfterTime);
                }
            }
        }

        /// <summary>
        /// Time a run takes to reach MaxPoints: 16384 points at 8192 Hz gives 2 s. It is zero when
        /// there is no oscillogram or the selected frequency is within 1e-4 of zero, which avoids a
        /// division by it.
        /// </summary>
        public TimeSpan StopAfterTime =>
            this.Oscillogram is { } && Math.Abs(this.Oscillogram.SelectedMonitoredFrequency.Frequency) > 1E-4
                ? TimeSpan.FromSeconds(MaxPoints / this.Oscillogram.SelectedMonitoredFrequency.Frequency)
                : TimeSpan.Zero;

        /// <summary>
        /// Window length in samples. Values below 2 are ignored and the previous count is kept; any
        /// real change requests a response recalculation.
        /// </summary>
        private int ResponsePointsCount
        {
            get => _responsePointsCount;
            set
            {
                if (value < 2)
                {
                    return;
                }

                if (Set(ref _responsePointsCount, value))
                {
                    TryUpdateResponse();
                }
            }
        }

        /// <summary>
        /// Y-axis title of the Bode chart. It is the localized dB title unless only the magnitude
        /// is shown for a selected input channel (index other than -1). In that case it carries the
        /// unit of the signal whose abbreviation matches that channel's series name, or is a single
        /// space when no unit is found.
        /// </summary>
        public string AmplitudeTitle
        {
            get
            {
                if (!Oscillogram.IsOnlyBodeMagnitude || Oscillogram.SelectedInputSignal.Equals(-1))
                {
                    return LocExtension.GetLocalizedValue<string>("Oscilloscope_AmplitudeDB") ?? " ";
                }

                var unitName = OscilloscopeSignals.FirstOrDefault(signal =>
                        signal.Abbreviation == this.Oscillogram.ChannelsData[Oscillogram.SelectedInputSignal].SeriesName)
                    ?.Unit
                    .Name;

                return string.IsNullOrEmpty(unitName)
                    ? " "
                    : string.Format(LocExtension.GetLocalizedValue<string>("Oscilloscope_AmplitudeWithUnits"), unitName);
            }
        }


        /// <summary>
        /// Only raises the flag; if the response area is open, the poller thread does the
        /// recalculation within about 500 ms.
        /// </summary>
        public void TryUpdateResponse()
        {
            lock (_lockObject)
            {
                this._needUpdateResponse = true;
            }
        }

        /// <summary>
        /// Sizes the window to the largest power of two of samples that fits the visible range,
        /// then keeps its start where it can. Example: range 0..5 s at a step of 0.001 gives 5000
        /// samples, floored to 4096.
        /// </summary>
        private void RecalculateResponseAreaRange()
        {
            if (!this.Oscillogram.ChannelsData[0].HasValues)
            {
                return;
            }
            
            // Here x1 holds the sample step, and x2 below holds the candidate window start.
            var x1 = this.Oscillogram.ChannelsData[0].XValues[1];
            this.ResponsePointsCount = Convert.ToInt32((XAxisRange.Diff) / this.Step).FloorToPowerOfTwo();
            var x2 = this.ResponseAreaX1;

            // If the window would pass the range maximum, it is moved back to end there, but never
            // to a start before the range minimum.
            if (this.ResponseAreaX1 + (ResponsePointsCount - 1) * x1 > this.XAxisRange.Max)
            {
                x2 = this.XAxisRange.Max - (ResponsePointsCount - 1) * x1;

                if (x2 < this.XAxisRange.Min)
                {
                    x2 = this.XAxisRange.Min;
                }
            }

            // Goes through the ResponseAreaX1 setter, which clamps again, snaps to a sample and
            // flags the update.
            this.ResponseAreaX1 = x2;
        }

        /// <summary>
        /// Poller body: every 500 ms, while the area is open and this thread is still the current
        /// poller, it takes the update flag and recalculates the responses for the current window.
        /// The flag is cleared before the recalculation, so a request raised during it causes
        /// another pass.
        /// </summary>
        private void UpdateResponseArea()
        {
            while (this.IsResponseAreaOpen && Thread.CurrentThread == _responseUpdaterThread)
            {
                if (this._needUpdateResponse)
                {
                    lock (this._lockObject)
                    {
                        this._needUpdateResponse = false;
                    }

                    this.Oscillogram.UpdateResponses(_responseStartPosition, ResponsePointsCount);
                }

                Thread.Sleep(500);
            }
        }

        public async void SaveOscillogram()
        {
            // The default file name joins both channel names with the frequency whose sync code is
            // stored in the saved data, or 0 Hz if none matches.
            var monitoredFrequency = this.MonitoredFrequencies
                .FirstOrDefault(f => f.SyncCode == ((SyncOscillogramData)this.Oscillogram.Data).MonitoredFrequency)
                ?.Frequency ?? 0;
            var saveDialog = new SaveFileDialog
            {
                Filter = LocExtension.GetLocalizedValue<string>("FileDialog_SaveOscillogramFilter"),
                AddExtension = true,
                FileName =
                    $"{this.Oscillogram.ChannelsData[0].SeriesName}-{this.Oscillogram.ChannelsData[1].SeriesName}-{monitoredFrequency}Hz"
            };

            if (saveDialog.ShowDialog() == true)
            {
                try
                {
                    // FilterIndex is 1-based and follows the order of the localized filter string:
                    // image, binary, MATLAB, Excel.
                    switch (saveDialog.FilterIndex)
                    {
                        case 1:
                            this.SaveAsImage(saveDialog.FileName);
                            break;
                        case 2:
                            await this.Oscillogram.Save(FileType.Binary, saveDialog.FileName);
                            break;
                        case 3:
                            await this.Oscillogram.Save(FileType.Matlab, saveDialog.FileName);
                            break;
                        case 4:
                            await this.Oscillogram.Save(FileType.Excel, saveDialog.FileName);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Save failures are logged and shown to the user, so they don't escape this
                    // async void method.
                    Logger.Error(ex);
                    MessageBox.ShowError(ex.Message);
                }
            }
        }

        private void SaveAsImage(string fileName)
        {
            // Renders the oscillogram chart of the attached view to a bitmap file.
            BitmapHelper.SaveBitmapSourceToFile(
                (this.GetView() as SyncOscilloscopeView)?.Oscillo.ExportToBitmapSource(), fileName);
        }

        /// <summary>
        /// Snapshot of what a save needs: the drive's parameter values by abbreviation, ordered by
        /// IndexBS through IndexBSComparer, plus the channel signal codes, the frequency's sync
        /// code, the points and the series names. ToDictionary throws if two parameters share an
        /// abbreviation.
        /// </summary>
        protected void PreSave()
        {
            var comparer = new IndexBSComparer();
            this.Oscillogram.PostReceiveParametersValues = this._drive.Parameters
                .OrderBy(p => p.IndexBS, comparer)
                .ToDictionary(p => p.Abbreviation, p => p.Value);
            this.Oscillogram.Data = new SyncOscillogramData
            {
                ChannelSignals = SelectedSignals.Select(s => s.IndexSW).ToList(),
                MonitoredFrequency = this.Oscillogram.SelectedMonitoredFrequency.SyncCode,
                ChannelsData = Oscillogram.GetPoints(),
                SeriesNames = this.Oscillogram.SignalNames == null
                    ? null
                    : this.Oscillogram.SignalNames.ToList(),
                PostReceiveParametersValues = this.Oscillogram.PostReceiveParametersValues
            };
        }

        /// <summary>
        /// Saves the frequency responses as an image of the Bode magnitude chart, as MATLAB data
        /// for the current window (start index and length) or as Excel. The default name is AFR-
        /// followed by the input and output channel names.
        /// </summary>
        public async void SaveResponses()
        {
            var saveDialog = new SaveFileDialog()
            {
                Filter = LocExtension.GetLocalizedValue<string>("FileDialog_SaveResponsesFilter"),
                AddExtension = true,
                FileName = "AFR-" +
                           this.Oscillogram.ChannelsData[this.Oscillogram.SelectedInputSignal].SeriesName +
                           "-" +
                           this.Oscillogram.ChannelsData[this.Oscillogram.SelectedOutputSignal].SeriesName
            };
            if (saveDialog.ShowDialog() == true)
            {
                try
                {
                    switch (saveDialog.FilterIndex)
                    {
                        case 1:
                            this.SaveResponsesAsImage(saveDialog.FileName);
                            break;
                        case 2:
                            await this.Oscillogram.SaveResponses(FileType.Matlab, saveDialog.FileName, this._responseStartPosition, this._responsePointsCount);
                            break;
                        case 3:
                            // Unlike the MATLAB case, the Excel save gets no window bounds.
                            await this.Oscillogram.SaveResponses(FileType.Excel, saveDialog.FileName);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    MessageBox.ShowError(ex.Message);
                }
            }
        }

        private void SaveResponsesAsImage(string fileName)
        {
            BitmapHelper.SaveBitmapSourceToFile(
                (this.GetView() as SyncOscilloscopeView)?.BodeDiagram.BodeMagnitudeSurface.ExportToBitmapSource(),
                fileName);
        }

        /// <summary>
        /// Starting requires that no run is active, the view isn't read-only and at least one
        /// channel has a signal; IndexSW 0 on both channels is rejected.
        /// </summary>
        public void StartOscilloscope()
        {
            if (IsStarted || IsReadonlyMode)
            {
                return;
            }

            if (SelectedSignals[0].IndexSW == 0 && SelectedSignals[1].IndexSW == 0)
            {
                MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_CannotStartOscilloscopeWithoutChannels"));
                return;
            }

            // New series discard the previous run and take the names of the selected signals.
            this.Oscillogram.ChannelsData[0] = new XyDataSeries<double, double>
                {SeriesName = SelectedSignals[0].Abbreviation};
            this.Oscillogram.ChannelsData[1] = new XyDataSeries<double, double>
                {SeriesName = SelectedSignals[1].Abbreviation};
            NotifyOfPropertyChange(() => Oscillogram.ChannelsData);

            // X values are in seconds, so the first view spans 5 s.
            XAxisRange = new DoubleRange(0, 5);
        
            var monitoredFrequency = Convert.ToInt32(Oscillogram.SelectedMonitoredFrequency.Frequency);
            
            // Packet size is the number of samples per frame: 8000 Hz at the default 20 frames/s
            // gives 400 samples. A stored rate outside 4..60 is replaced by 15.625.
            decimal frameRate = ApplicationSettings.GetSettingByKey("ImmedOscilloscopeFrameRate", 20.0m);
            if (frameRate < 4 || frameRate > 60)
                frameRate = 15.625m;
            
            _drive.DataPacketSize = Convert.ToInt32(monitoredFrequency / frameRate);
            
            _drive.SetParameterValue("OSCMOD", 1m);

            // Closing the response area here also stops its poller for the duration of the run.
            IsResponseAreaOpen = false;
            IsStarted = true;

            PseudoFifo = true;
            // Only OnDataTransferringStarted starts this timer, and each packet restarts it; when
            // 500 ms pass with no data, OnLastDataReceived ends the run.
            _dataTransferringTimer = new System.Timers.Timer
            {
                Interval = 500,
                AutoReset = false
            };
            _dataTransferringTimer.Elapsed += OnLastDataReceived;
            // The sync code and both signal codes are sent as bytes, so each must fit in 0..255.
            _drive.StartMonitoring((byte) Oscillogram.SelectedMonitoredFrequency.SyncCode,
                (byte) SelectedSignals[0].IndexSW, (byte) SelectedSignals[1].IndexSW);

            Logger.Debug("Oscilloscope was started");
        }

        public async void StopOscilloscope()
        {
            if (!IsStarted || IsReadonlyMode)
            {
                return;
            }

            // The stop request runs on a thread-pool thread so the UI thread doesn't block.
            // IsStarted stays true until OnLastDataReceived or OnConnectionClosed clears it.
            await Task.Run(() => _drive.StopMonitoring());

            Logger.Debug("Oscilloscope was stoped");
        }

        /// <summary>
        /// Sends the selected frequency's sync code to the drive as MDFRQ. If the drive refuses,
        /// the selection is reloaded from the drive so the UI matches it again. StopAfterTime is
        /// refreshed both before and after because it depends on the selected frequency.
        /// </summary>
        public void UpdateFrequency()
        {
            if (this.IsReadonlyMode)
            {
                return;
            }
            
            if (!this._isInitialized)
            {
                return;
            }
            
            this.NotifyOfPropertyChange(() => StopAfterTime);
            this.MonitoredFrequency.Value = this.Oscillogram.SelectedMonitoredFrequency.SyncCode;
            if (!_drive.SetParameterValue(MonitoredFrequency))
            {
                Logger.Debug("Monitored frequency cannot be changed to " + this.Oscillogram.SelectedMonitoredFrequency.InvariantName);
                this.ActualizeOscilloscope();

                this.NotifyOfPropertyChange(() => StopAfterTime);
                return;
            }
            
            Logger.Debug("Monitored frequency has been changed to " + this.Oscillogram.SelectedMonitoredFrequency.InvariantName);
        }

        /// <summary>
        /// Writes channel 1's signal code to MDTYP1; if the drive refuses, the drive's selection is
        /// reloaded.
        /// </summary>
        public void ChannelOneSelected()
        {
            if (this.IsReadonlyMode)
            {
                return;
            }
            
            if (!this._isInitialized)
            {
                return;
            }
            
            if (!_drive.SetParameterValue("MDTYP1", SelectedSignals[0].IndexSW))
            {
                Logger.Debug("Signal for channel 1 cannot be changed to " + SelectedSignals[0].InvariantShortName);
                this.ActualizeOscilloscope();
                return;
            }

            Logger.Debug("Signal for channel 1 has been changed to " + SelectedSignals[0].InvariantShortName);
        }

        /// <summary>
        /// Same as ChannelOneSelected, for channel 2 and MDTYP2.
        /// </summary>
        public void ChannelTwoSelected()
        {
            if (this.IsReadonlyMode)
            {
                return;
            }
            
            if (!this._isInitialized)
            {
                return;
            }
            
            if (!_drive.SetParameterValue("MDTYP2", SelectedSignals[1].IndexSW))
            {
                Logger.Debug("Signal for channel 2 cannot be changed to " + SelectedSignals[1].InvariantShortName);
                this.ActualizeOscilloscope();
                return;
            }

            Logger.Debug("Signal for channel 2 has been changed to " + SelectedSignals[1].InvariantShortName);
        }

        /// <summary>
        /// Reloads the frequency and channel selections from the drive with _isInitialized cleared,
        /// so handlers reached during the reload return early. If MDFRQ matches no sync rate, the
        /// highest-frequency rate is chosen; an empty rate list makes the indexing throw.
        /// </summary>
        public sealed override void ActualizeOscilloscope()
        {
            if (IsReadonlyMode)
            {
                return;
            }
            
            this._isInitialized = false;
            
            MonitoredFrequency = _drive.GetParameter("MDFRQ").Clone();
            Oscillogram.SelectedMonitoredFrequency =
                MonitoredFrequencies.FirstOrDefault(mf => mf.SyncCode == MonitoredFrequency.Value) ??
                MonitoredFrequencies[0];

            InitializeOscilloscopeSignals();

            this._isInitialized = true;
        }
        
        /// <summary>
        /// Rebuilds SelectedSignals with one entry per channel: the signal whose IndexSW equals
        /// MDTYP1 or MDTYP2, otherwise the first known signal. First throws if OscilloscopeSignals
        /// is empty.
        /// </summary>
        private void InitializeOscilloscopeSignals()
        {
            SelectedSignals = new ObservableCollection<OscilloscopeSignal>();
            for (var channel = 1; channel <= 2; channel++)
            {
                SelectedSignals.Add(OscilloscopeSignals.FirstOrDefault(os => os.IndexSW == _drive.GetParameter($"MDTYP{channel}").Value) ??
                                    OscilloscopeSignals.First());
            }
            NotifyOfPropertyChange(() => SelectedSignals);
        }

        /// <summary>
        /// Runs on each ResponseUpdated while the area is open: it refreshes the Y title, whose
        /// unit depends on the selected input channel, and zooms the Bode chart to its full X
        /// extent.
        /// </summary>
        private void OnResponseUpdated()
        {
            this.NotifyOfPropertyChange(() => this.AmplitudeTitle);
            if (this.GetView() is SyncOscilloscopeView view)
            {
                view.BodeDiagram.BodeMagnitudeSurface.ViewportManager.ZoomExtentsX();
            }
        }

        /// <summary>
        /// Turns one packet into time and channel arrays and appends them. Example: DataIndex 400
        /// at 8000 Hz is placed at 0.05 s.
        /// </summary>
        private void DrawData(IReadOnlyList<IncomingData> data)
        {
            var datasize = data.Count;
            var x = new double[datasize];
            var y1 = new double[datasize];
            var y2 = new double[datasize];

            for (var i = 0; i < datasize; i++)
            {
                x[i] = data[i].DataIndex / this.Oscillogram.SelectedMonitoredFrequency.Frequency;
            }
            
            

            this.FillChannelValues(ref y1, 0, in data);
            this.FillChannelValues(ref y2, 1, in data);
            // Empty packets are dropped after the fill, which does nothing on zero-length arrays.
            if (x.Length == 0)
            {
                return;
            }

            // A packet whose first time is 0 is dropped when channel 0 already has points, so time
            // 0 is only appended to an empty series.
            if (Math.Abs(x[0]) < 1E-6 && this.Oscillogram.ChannelsData[0].Count > 0)
            {
                return;
            }

            var maxx = x[^1];
            // Chart updates are suspended so both appends and the axis change lead to a single
            // redraw.
            using (this.Oscillogram.ChannelsData[0].ParentSurface.SuspendUpdates())
            {
                try
                {
                    this.Oscillogram.ChannelsData[0].Append(x, y1);
                    this.Oscillogram.ChannelsData[1].Append(x, y2);
                }
                catch (Exception e)
                {
                    Logger.Warn(e);
                }

                // The sliding window keeps its width and ends at the newest time: range 0..5 with
                // maxx 5.2 becomes 0.2..5.2. Setting it through XAxisRange also updates DeltaX and
                // the response window.
                if (PseudoFifo)
                {
                    XAxisRange = new DoubleRange
                    {
                        Max = maxx, Min = _xaxisRange.Min + maxx - _xaxisRange.Max
                    };
                }
            }

            // Reaching MaxPoints + 1 samples (16385 at the default exponent) asks the parent shell
            // to stop the run.
            if (this.Oscillogram.ChannelsData[0].XValues.Count >= MaxPoints + 1)
            {
                (Parent as QuataTixViewModel)?.StopOscilloscope();
            }
        }
        
        private void OnDataTransferringStarted()
        {
            // Only synchronous, non-internal oscilloscope mode is handled. The state is
            // snapshotted for saving and the end-of-transfer timer is started.
            if (this._drive.OscilloscopeMode.HasFlag(OscilloscopeMode.Internal) ||
                !this._drive.OscilloscopeMode.HasFlag(OscilloscopeMode.Sync))
            {
                return;
            }

            PreSave();
            // Same monitor as OnDataReceived and OnLastDataReceived, so timer changes don't
            // interleave with drawing or with ending the run.
            lock (this)
            {
                this._dataTransferringTimer.Start();
            }
        }

        private void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Same mode filter as above; packets that arrive while no run is active are ignored.
            if (this._drive.OscilloscopeMode.HasFlag(OscilloscopeMode.Internal) ||
                !this._drive.OscilloscopeMode.HasFlag(OscilloscopeMode.Sync))
            {
                return;
            }

            if (!IsStarted)
            {
                return;
            }

            lock (this)
            {
                this.DrawData(e.Data);

                // Stop then Start restarts the 500 ms countdown, so the timer elapses only 500 ms
                // after the last packet.
                this._dataTransferringTimer.Stop();
                this._dataTransferringTimer.Start();
            }
        }
        
        /// <summary>
        /// Raised by the timer off the UI thread. It ends the run, finishes the response
        /// calculation through FlushResponses and takes the final snapshot for saving.
        /// </summary>
        private void OnLastDataReceived(object sender, ElapsedEventArgs e)
        {
            lock (this)
            {
                IsStarted = false;
                PseudoFifo = false;
                _dataTransferringTimer.Stop();
                _drive.IsDataTransfer = false;
                this.Oscillogram.FlushResponses();
                PreSave();
            }
        }

        /// <summary>
        /// Acts only when the drive is offline. It ends the run like OnLastDataReceived but without
        /// flushing responses or taking a new snapshot; the timer may still be null if no run was
        /// ever started.
        /// </summary>
        private void OnConnectionClosed()
        {
            lock (this)
            {
                if (_drive.IsOnline)
                {
                    return;
                }
                IsStarted = false;
                PseudoFifo = false;
                _dataTransferringTimer?.Stop();
                _drive.IsDataTransfer = false;
            }
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
            
            // StopAfterTime is refreshed each time the view is activated.
            this.NotifyOfPropertyChange(() => StopAfterTime);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            // Closing the response area on deactivation also stops the poller thread.
            this.IsResponseAreaOpen = false;
        }

        /// <summary>
        /// Detaches from the timer and from every drive event, this handler included, so this
        /// instance stops reacting to the drive.
        /// </summary>
        private void OnDriveDeactivated()
        {
            if (_dataTransferringTimer != null)
            {
                _dataTransferringTimer.Elapsed -= OnLastDataReceived;
            }

            _drive.Synchronized -= OnDriveUpdated;
            _drive.DataReceived -= OnDataReceived;
            _drive.DataTransferStarted -= OnDataTransferringStarted;
            _drive.Deactivated -= OnDriveDeactivated;
            _drive.ConnectionStatusChanged -= OnConnectionClosed;
        }

        /// <summary>
        /// Each sample's SyncValues[channel] holds two bytes, read as Int16 or UInt16 according to
        /// the signal's SignedValue flag and multiplied by its Scale. With a scale of 0.01, raw
        /// signed -250 gives -2.5, while the same bytes read unsigned give 65286 * 0.01 = 652.86. y
        /// must hold at least data.Count values.
        /// </summary>
        private void FillChannelValues(ref double[] y, int channel, in IReadOnlyList<IncomingData> data)
        {
            var datasize = data.Count;
            var scale = this.SelectedSignals[channel].Scale;
            var convertMethod = this.SelectedSignals[channel].SignedValue ? (bytes => BitConverter.ToInt16(bytes, 0) * scale) : (Func<byte[], double>) (bytes => BitConverter.ToUInt16(bytes, 0) * scale);
            for (var i = 0; i < datasize; ++i)
                y[i] = convertMethod(data[i].SyncValues[channel]);
        }
    }
}
