/*
 * Runs the oscilloscope screen for the device's asynchronous recording mode. It mirrors the
 * device's recording frequency, four channel selections and trigger settings as parameters, writes
 * user changes back, and re-reads everything from the device when a write is refused. After a
 * start, incoming packets are queued under a lock, and a 300 ms one-shot timer restarted by every
 * packet marks the end of a transfer. The queue is then split into four 2048-sample channels,
 * scaled, drawn, split into 16 bit series for logic channels, and stored in Oscillogram.Data for
 * the save commands. A logic-analyzer section rebuilds its axes, series and labels from the user's
 * chosen bits whenever the selection, the data or the UI language changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using Abt.Controls.SciChart;
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals;
using Abt.Controls.SciChart.Visuals.Annotations;
using Abt.Controls.SciChart.Visuals.RenderableSeries;
using QuataTix.Events;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Helpers;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.BusinessLogic.Oscillography.Triggers;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Dialogs;
using QuataTix.Views.Workspace;
using Microsoft.Win32;
using NLog;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;
using Caliburn.Micro;
using BitmapHelper = QuataTix.Models.BusinessLogic.Oscillography.BitmapHelper;
using Execute = Caliburn.Micro.Execute;
using FileType = QuataTix.Models.BusinessLogic.Oscillography.FileType;
using Trigger = QuataTix.Models.BusinessLogic.Oscillography.Triggers.Trigger;

namespace QuataTix.ViewModels.Workspace
{
    /// <summary>
    /// View model for the asynchronous oscilloscope workspace; it implements IOscilloscope on top
    /// of the shared oscilloscope base.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
        Justification = "Must be non-static for propper discovering in view-model locator.")]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public class AsyncOscilloscopeViewModel : OscilloscopeBaseViewModel, IOscilloscope
    {
        #region Constructor
        /// <summary>
        /// The order of steps matters: the sampling-rate list, the signal list and the oscillogram
        /// must all exist before ActualizeOscilloscope reads the device, and drive events are
        /// subscribed only after the state they touch is built.
        /// </summary>
        public AsyncOscilloscopeViewModel(IDrive drive, IDatabaseContext db, IDialogManager dialogManager)
        {
            _drive = drive;
            _dialogManager = dialogManager;
            _buffer = new Queue<IncomingData>();
            // Created before ActualizeOscilloscope, which writes SelectedSamplingRate into it; the
            // ResponseUpdated handler keeps the Bode range and titles in step with new responses.
            Oscillogram = new AsyncOscillogram();
            Oscillogram.ResponseUpdated += OnResponseUpdated;

            // Must be false before ActualizeOscilloscope runs, because that method returns at once
            // in read-only mode.
            IsReadonlyMode = false;
            // Only async-capable rates are kept, highest first, so index 1 used as a fallback in
            // ActualizeOscilloscope is the second-fastest rate.
            RecordingFrequencies = db.SamplingRates.Local.Where(s => s.IsAsync).OrderByDescending(s => s.Frequency).ToList();
            OscilloscopeSignals = db.OscilloscopeSignals.Local.ToObservableCollection();
            // Enumerable.Repeat places one shared instance in all four slots; the collection is a
            // placeholder that InitializeOscilloscopeSignals replaces with the device's real
            // channel signals.
            SelectedSignals = new ObservableCollection<OscilloscopeSignal>(Enumerable.Repeat(new OscilloscopeSignal(), 4));
            ActualizeOscilloscope();

            InitializeLogicAnalyzer(db);

            // Every handler attached here is detached again in OnDriveDeactivated.
            _drive.Synchronized += OnDriveUpdated;
            _drive.DataReceived += OnDataReceived;
            _drive.DataTransferStarted += OnDataTransferringStarted;
            _drive.Deactivated += OnDriveDeactivated;
            _drive.ConnectionStatusChanged += OnConnectionClosed;

            // A language switch rebuilds the logic-analyzer axes, series and labels, since the
            // labels are created from each signal's names.
            LocalizeDictionary.Instance.PropertyChanged += (sender, args) => RedrawLogicAnalyzer();
        }

        /// <summary>
        ///     Empty constructor for design view.
        /// </summary>
        protected AsyncOscilloscopeViewModel()
        {
        }
        #endregion
        #region Events

        /// <summary>
        /// Raised after a downloaded oscillogram has been drawn; it is invoked on the UI thread.
        /// </summary>
        public event Action OscillogramReceived;

        #endregion Events
        #region Properties

        public bool UseLogarithmicAxis
        {
            get => _useLogarithmicAxis;
            set
            {
                // Set returns true only on an actual change, so the response range is reset only
                // when the axis type really flips.
                if (Set(ref _useLogarithmicAxis, value))
                {
                    // The maximum is kept and only the minimum moves, for example 0..500 becomes
                    // 0.01..500 on switching to logarithmic, which the ResponseRange setter may
                    // lower further.
                    ResponseRange = _useLogarithmicAxis
                        ? new DoubleRange(0.01, ResponseRange.Max)
                        : new DoubleRange(0, ResponseRange.Max);
                }
            }
        }

        /// <summary>
        /// Empty when no trigger has been built yet; the name text comes from the trigger itself
        /// and uses the logic signal list.
        /// </summary>
        public string Trigger => CurrentTrigger?.GetName(LogicSignals) ?? string.Empty;

        public Parameter TriggerType
        {
            get => _triggerType;
            set => Set(ref _triggerType, value);
        }

        public override DoubleRange XAxisRange
        {
            get => _xaxisRange;
            set
            {
                if (Set(ref _xaxisRange, value))
                {
                    // The width of the visible X range, rounded to three decimals with invariant
                    // formatting, for example 0..0.12345 gives "0.123".
                    var xAxisDiff = Math.Round(_xaxisRange.Diff, 3);
                    DeltaX = xAxisDiff.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        public DoubleRange ResponseRange
        {
            get => _responseRange;
            set
            {
                // With no Bode magnitude data the incoming range is ignored and the previous one
                // kept, though change notification is still raised.
                if (Oscillogram.BodeMagnitude.HasValues)
                {
                    // The second X value of the magnitude series serves as the lower bound the
                    // logarithmic axis must reach below.
                    var minX = Oscillogram.BodeMagnitude.XValues[1];
                    if (UseLogarithmicAxis && value.Min < minX)
                    {
                        // Picks the first power of ten strictly below minX, for example with minX
                        // 0.05: 1 and 0.1 are skipped and Min becomes 0.01; if minX is at or below
                        // 1e-9 the loop ends without changing Min.
                        for (var i = 0; i < 10; i++)
                        {
                            if (minX <= 1 / Math.Pow(10, i))
                                continue;

                            value.Min = 1 / Math.Pow(10, i);
                            break;
                        }
                    }
                    else if (value.Min < 0 && !UseLogarithmicAxis)
                    {
                        value.Min = 0;
                    }

                    // The adjusted instance is stored as given, so the caller's range object
                    // carries the clamped minimum too.
                    _responseRange = value;
                }

                 NotifyOfPropertyChange(() => ResponseRange);
            }
        }

        public Parameter RecordingFrequency
        {
            get => _recordingFrequency;
            set => Set(ref _recordingFrequency, value);
        }

        public List<SamplingRate> RecordingFrequencies { get; set; }

        public Parameter TriggerSource
        {
            get => _triggerSource;
            set => Set(ref _triggerSource, value);
        }

        private List<TriggerSource> TriggerSources { get; set; }

        public Parameter TriggerLevel
        {
            get => _triggerLevel;
            set => Set(ref _triggerLevel, value);
        }

        public Parameter TriggerPosition
        {
            get => _triggerPosition;
            set => Set(ref _triggerPosition, value);
        }

        public Trigger CurrentTrigger
        {
            get => _currentTrigger;
            set
            {
                if (Set(ref _currentTrigger, value))
                    NotifyOfPropertyChange(() => Trigger);
            }
        }

        public AsyncOscillogram Oscillogram
        {
            get => _oscillogram;
            set => Set(ref _oscillogram, value);
        }

        public string AmplitudeTitle
        {
            get
            {
                // The generic decibel title is used unless only the magnitude is shown and an
                // input signal is chosen; then the unit of the signal whose abbreviation matches
                // the input series name is inserted, or a blank when that unit is missing.
                if (!Oscillogram.IsOnlyBodeMagnitude || Oscillogram.SelectedInputSignal.Equals(-1))
                    return "Oscilloscope_AmplitudeDB".Localize() ?? " ";
                var unit = OscilloscopeSignals.FirstOrDefault(
                    signal => signal.Abbreviation == Oscillogram.ChannelsData[Oscillogram.SelectedInputSignal].SeriesName)?.Unit.Name;

                if (string.IsNullOrEmpty(unit))
                    return " ";

                return string.Format("Oscilloscope_AmplitudeWithUnits".Localize(), unit);
            }
        }

        #endregion Properties
        #region Methods

        /// <summary>
        /// The name suggested for the file joins the selected input and output series names; a
        /// cancelled dialog returns before anything is written.
        /// </summary>
        public async void SaveResponses()
        {
            var dialog = new SaveFileDialog
            {
                Filter = "FileDialog_SaveResponsesFilter".Localize(),
                AddExtension = true,
                FileName = "Bode-" + Oscillogram.ChannelsData[Oscillogram.SelectedInputSignal].SeriesName + "-" + Oscillogram.ChannelsData[Oscillogram.SelectedOutputSignal].SeriesName
            };

            if (dialog.ShowDialog() != true) return;

            try
            {
                // FilterIndex is 1-based and follows the order of entries in the localized filter
                // string; an index outside 1 to 3 saves nothing.
                switch (dialog.FilterIndex)
                {
                    case 1:
                        SaveResponsesAsImage(dialog.FileName);
                        break;
                    case 2:
                        await Oscillogram.SaveResponses(FileType.Matlab, dialog.FileName);
                        break;
                    case 3:
                        await Oscillogram.SaveResponses(FileType.Excel, dialog.FileName);
                        break;
                }
            }
            catch (Exception e)
            {
                // Errors from image export or from the asynchronous save are logged and shown to
                // the user instead of escaping this async void method.
                Logger.Error(e);
                Infrastructure.MessageBox.ShowError(e.Message);
            }
        }

        public async void SaveOscillogram()
        {
            // Looks up the frequency whose async code matches the one stored with the current
            // data, giving 0 when none matches.
            var frequency = RecordingFrequencies.FirstOrDefault(f => f.AsyncCode == ((AsyncOscillogramData)Oscillogram.Data).SamplingRate)?.Frequency ?? default;
            var dialog = new SaveFileDialog
            {
                Filter = "FileDialog_SaveOscillogramFilter".Localize(),
                AddExtension = true,
                FileName = $"{string.Join("-", Oscillogram.ChannelsData.Select(series => series.SeriesName))}-{frequency}Hz"
            };

            if (dialog.ShowDialog() != true) return;

            try
            {
                // Index 1 saves screenshots, 2 to 4 save the stored data in binary, Matlab or
                // Excel format; any other index saves nothing.
                switch (dialog.FilterIndex)
                {
                    case 1:
                        SaveAsImage(dialog.FileName);
                        break;
                    case 2:
                        await Oscillogram.Save(FileType.Binary, dialog.FileName);
                        break;
                    case 3:
                        await Oscillogram.Save(FileType.Matlab, dialog.FileName);
                        break;
                    case 4:
                        await Oscillogram.Save(FileType.Excel, dialog.FileName);
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                Infrastructure.MessageBox.ShowError(e.Message);
            }
        }

        private void SaveResponsesAsImage(string fileName)
        {
            var magnitudeImage = (GetView() as AsyncOscilloscopeView)?.BodeDiagram.BodeMagnitudeSurface.ExportToBitmapSource();
            // The phase plot is exported and combined with the magnitude plot only when both are
            // shown.
            if (!Oscillogram.IsOnlyBodeMagnitude)
            {
                var phaseImage = (GetView() as AsyncOscilloscopeView)?.BodeDiagram.BodePhaseSurface.ExportToBitmapSource();
                BitmapHelper.SaveBitmapSourceToFile(magnitudeImage, phaseImage, fileName);
            }
            else
            {
                BitmapHelper.SaveBitmapSourceToFile(magnitudeImage, fileName);
            }
        }

        private void SaveAsImage(string fileName)
        {
            // Without an attached view of the expected type there is nothing to export.
            if (!(GetView() is AsyncOscilloscopeView view)) return;

            var oscilloScope = view.Oscillo;
            var logicAnalyzer = view.LogicAnalyzerSurface;

            var oscilloScopeImage = oscilloScope.ExportToBitmapSource();
            // The logic-analyzer surface is included in the saved image only while it is visible.
            if (logicAnalyzer.IsVisible)
            {
                var logicAnalyzerImage = logicAnalyzer.ExportToBitmapSource();
                BitmapHelper.SaveBitmapSourceToFile(oscilloScopeImage, logicAnalyzerImage, fileName);
            }
            else
            {
                BitmapHelper.SaveBitmapSourceToFile(oscilloScopeImage, fileName);
            }
        }

        /// <summary>
        /// Reloads every oscilloscope setting from the device, replacing local copies, and is also
        /// the rollback path when a write is refused.
        /// </summary>
        public sealed override void ActualizeOscilloscope()
        {
            if (IsReadonlyMode)
                return;

            // Cleared while the properties are repopulated, so ChannelSelected and UpdateFrequency
            // ignore the change callbacks this raises.
            _isInitialized = false;
            RecordingFrequency = _drive.GetParameter("RCFREQ").Clone();
            // Parameters are cloned so that edits reach the device only through explicit
            // SetParameterValue calls; an unknown rate code falls back to the second list entry.
            Oscillogram.SelectedSamplingRate = RecordingFrequencies.FirstOrDefault(rf => rf.AsyncCode == RecordingFrequency.Value) ?? RecordingFrequencies[1];
            InitializeOscilloscopeSignals();
            TriggerSource = _drive.GetParameter("TRGSRC").Clone();
            TriggerType = _drive.GetParameter("TRGTYP").Clone();
            TriggerPosition = _drive.GetParameter("TRGPOS").Clone();
            TriggerLevel = _drive.GetParameter("TRGLEV").Clone();
            // Built after the channel signals, because each trigger source wraps one of the four
            // selected signals.
            InitializeTriggerSources();
            // The trigger source is matched by its channel number 1 to 4; no match leaves it null.
            CurrentTrigger = new Trigger
            {
                TriggerSource = TriggerSources.FirstOrDefault(s => s.Value == Convert.ToInt32(TriggerSource.Value)),
                TriggerType = Convert.ToInt32(TriggerType.Value),
                TriggerPosition = Convert.ToUInt32(TriggerPosition.Value),
                TriggerLevel = Convert.ToInt32(TriggerLevel.Value)
            };

            _isInitialized = true;
        }

        public void ChangeTrigger()
        {
            ChangeTrigger(true);
        }

        /// <summary>
        /// The dialog gets the current trigger, the four sources and the logic signals; canCanceled
        /// false is passed when a trigger must be chosen again.
        /// </summary>
        public async void ChangeTrigger(bool canCanceled)
        {
            var result = await _dialogManager.ShowDialog(new TriggerSelectionViewModel(CurrentTrigger, TriggerSources, LogicSignals, canCanceled));
            // A null result means the dialog was dismissed, so the old trigger stays in force and
            // nothing is sent.
            if (result == null)
                return;

            CurrentTrigger = result;
            UpdateTrigger();
        }

        /// <summary>
        /// Source values are 1-based channel numbers, source 1 being channel 1 at
        /// SelectedSignals[0].
        /// </summary>
        protected void InitializeTriggerSources()
        {
            TriggerSources = new List<TriggerSource>();
            for (var i = 1; i <= 4; i++)
            {
                TriggerSources.Add(new TriggerSource
                {
                    Source = SelectedSignals[i - 1],
                    Value = i
                });
            }
        }

        private void InitializeOscilloscopeSignals()
        {
            SelectedSignals = new ObservableCollection<OscilloscopeSignal>();
            for (var channelIndex = 1; channelIndex <= 4; channelIndex++)
            {
                // Each channel's CHnSEL value is matched against the signals' IndexSW; an unknown
                // value falls back to the first signal in the list.
                SelectedSignals.Add(OscilloscopeSignals.FirstOrDefault(os => os.IndexSW == _drive.GetParameter($"CH{channelIndex}SEL").Value) ?? OscilloscopeSignals.First());
            }

            NotifyOfPropertyChange(()=> SelectedSignals);
        }

        /// <summary>
        /// Copies the current trigger into the four cloned parameters and writes them to the device
        /// in the order type, source, level, position.
        /// </summary>
        public void UpdateTrigger()
        {
            Logger.Trace("Setting trigger parameters");
            TriggerSource.Value = Convert.ToDecimal(CurrentTrigger.TriggerSource.Value);
            TriggerType.Value = Convert.ToDecimal(CurrentTrigger.TriggerType);
            TriggerPosition.Value = Convert.ToDecimal(CurrentTrigger.TriggerPosition);
            TriggerLevel.Value = Convert.ToDecimal(CurrentTrigger.TriggerLevel);
            _drive.SetParameterValue(TriggerType);
            _drive.SetParameterValue(TriggerSource);
            _drive.SetParameterValue(TriggerLevel);
            _drive.SetParameterValue(TriggerPosition);
            Logger.Info("Trigger parameters have been updated");
        }

        /// <summary>
        /// num is the 1-based channel number coming from the view and is turned into a 0-based
        /// index into SelectedSignals.
        /// </summary>
        public void ChannelSelected(int num)
        {
            if (!_isInitialized)
                return;

            num--;
            // If the device refuses the new signal, the whole screen is re-read so the selection
            // shows what the device really holds.
            if (!_drive.SetParameterValue($"CH{num + 1}SEL", SelectedSignals[num].IndexSW))
            {
                Logger.Debug($"Signal for channel {num + 1} cannot be changed to {SelectedSignals[num].InvariantShortName}");
                ActualizeOscilloscope();
                return;
            }

            Logger.Debug($"Signal for channel {num + 1} has been changed to {SelectedSignals[num].InvariantShortName}");
            // Sources are rebuilt so they wrap the newly selected signal.
            InitializeTriggerSources();
            // Only when the changed channel is the trigger source does the trigger need rebinding.
            if (num + 1 == CurrentTrigger.TriggerSource.Value)
            {
                CurrentTrigger.TriggerSource = TriggerSources.FirstOrDefault(s => s.Value == Convert.ToInt32(TriggerSource.Value));

                // Digital-input trigger types depend on the signal on that channel, so the user
                // must pick a trigger again in a dialog that cannot be cancelled.
                if (CurrentTrigger.TriggerType == (int) Models.BusinessLogic.Oscillography.Triggers.TriggerType.DigitalInputHigh
                    || CurrentTrigger.TriggerType == (int) Models.BusinessLogic.Oscillography.Triggers.TriggerType.DigitalInputLow)
                    ChangeTrigger(false);
            }
        }

        public void UpdateFrequency()
        {
            if (!_isInitialized)
                return;

            // The device stores the rate by its async code, not by its frequency.
            RecordingFrequency.Value = Oscillogram.SelectedSamplingRate.AsyncCode;

            // A refused write re-reads the device so the selector returns to the value actually in
            // force.
            if (!_drive.SetParameterValue(RecordingFrequency))
            {
                Logger.Debug("Recording frequency cannot be changed to " + Oscillogram.SelectedSamplingRate.InvariantName);
                ActualizeOscilloscope();
                return;
            }

            Logger.Debug("Recording frequency has been changed to " + Oscillogram.SelectedSamplingRate.InvariantName);
        }

        public void StartOscilloscope()
        {
            // Calls are ignored while already running or in read-only mode.
            if (IsStarted || IsReadonlyMode)
                return;

            // One-shot 300 ms timer; it fires once after the last packet of a transfer, and
            // OnLastDataReceived disposes it, so each start creates a new one.
            _timer = new Timer {Interval = 300, AutoReset = false};
            _timer.Elapsed += OnLastDataReceived;
            _buffer.Clear();
            // Sets the packet size and writes 0 to OSCMOD before monitoring begins, and clears
            // leftovers from an earlier capture.
            _drive.DataPacketSize = 64;
            _drive.SetParameterValue("OSCMOD", decimal.Zero);
            IsStarted = true;
            _drive.StartMonitoring();
            Logger.Debug("Oscilloscope was started");
        }

        public void StopOscilloscope()
        {
            // Ignored when not running or in read-only mode.
            if (!IsStarted || IsReadonlyMode)
                return;

            _drive.StopMonitoring();
            IsStarted = false;
            Logger.Debug("Oscilloscope was stoped");
        }

        /// <summary>
        /// Expects four arrays of at least 2048 samples each, one per channel in channel order;
        /// this runs on the timer's thread, so UI-bound work is sent to the dispatcher.
        /// </summary>
        private void DrawOscillogram(IReadOnlyList<IncomingData[]> pointsData)
        {
            var values = new double[4][];
            var xValues = new double[2048];
            for (var i = 0; i < 4; i++)
            {
                values[i] = new double[2048];

                for (var j = 0; j < 2048; j++)
                {
                    var rawValue = pointsData[i][j].AsyncValue;
                    // X is the time in seconds, for example at 1000 Hz sample 2047 lands at 2.047
                    // s; it is the same for all channels and is rewritten on each pass.
                    xValues[j] = j / Oscillogram.SelectedSamplingRate.Frequency;
                    values[i][j] = RecalculateValue(rawValue, SelectedSignals[i]);
                }
            }

            var haveLogicSignal = false;
            for (var index = 0; index < 4; index++)
            {
                // Appends to the fresh series created by ClearDataSeries just before this call.
                Oscillogram.ChannelsData[index].Append(xValues, values[index]);

                // A logic channel carries 16 digital lines packed in its value, so each bit
                // becomes its own 0/1 series over the same time axis.
                if (SelectedSignals[index].IsLogic)
                {
                    var yLogicValues = new byte[16][];
                    for (int i = 0; i < 16; i++)
                        yLogicValues[i] = new byte[2048];

                    for (var j = 0; j < 2048; j++)
                    {
                        // Bit order follows Get16BoolsFromChannelValue, so index 0 is the least
                        // significant bit.
                        var signal = Get16BoolsFromChannelValue(values[index][j]);
                        for (int bitNumber = 0; bitNumber < 16; bitNumber++)
                            yLogicValues[bitNumber][j] = signal[bitNumber];
                    }

                    for (var i = 0; i < 16; i++)
                    {
                        // New series replace the previous capture's bit series instead of
                        // appending to them.
                        Oscillogram.LogicSignals[index][i] = new XyDataSeries<double, byte>();
                        Oscillogram.LogicSignals[index][i].Append(xValues, yLogicValues[i]);
                    }

                    haveLogicSignal = true;
                }
            }

            Oscillogram.HaveLogicSignals = haveLogicSignal;
            if (haveLogicSignal)
            {
                FillLogicSignalsSeriesName();
            }
            // Available logic signals are recomputed first, since that step drops selected bits
            // whose channel is no longer logic; only then is the analyzer rebuilt from what
            // remains.
            Application.Current.Dispatcher.Invoke(UpdateAvailableLogicSignals);
            Oscillogram.FlushResponses();
            Application.Current.Dispatcher.Invoke(RedrawLogicAnalyzer);

            // The snapshot for saving is taken after drawing; the download progress dialog is
            // closed only then.
            PreSave();
            _dialogManager.CloseProgressDialogImmediately();
        }

        /// <summary>
        /// Freezes what the save commands write: the drive's parameter values ordered by IndexBS
        /// and keyed by abbreviation, the channel signals, the sampling-rate code, the points, the
        /// series names and the trigger.
        /// </summary>
        private void PreSave()
        {
            var orderComparer = new IndexBSComparer();
            // ToDictionary throws if two parameters share an abbreviation.
            Oscillogram.PostReceiveParametersValues = _drive.Parameters
                .OrderBy(p => p.IndexBS, orderComparer)
                .ToDictionary(p => p.Abbreviation, p => p.Value);

            Oscillogram.Data = new AsyncOscillogramData
            {
                ChannelSignals = SelectedSignals.Select(s => s.IndexSW).ToList(),
                SamplingRate = Oscillogram.SelectedSamplingRate.AsyncCode,
                ChannelsData = Oscillogram.GetPoints(),
                SeriesNames = Oscillogram.SignalNames.ToList(),
                Trigger = new TriggerData(CurrentTrigger),
                PostReceiveParametersValues = Oscillogram.PostReceiveParametersValues
            };
        }

        private void UpdateTriggerPosition()
        {
            // OSCTRG is read back from the device; it holds the sample index at which the trigger
            // actually fired.
            var position = _drive.GetParameter("OSCTRG");
            _drive.SyncParameter(position, Direction.FromDevice);
            if(position != null)
                CurrentTrigger.RealTriggerPosition = Convert.ToUInt32(position.Value);
        }

        protected void VisualizeTrigger()
        {
            var view = GetView() as AsyncOscilloscopeView;
            Execute.OnUIThread(() =>
            {
                if (CurrentTrigger.NeedToVisualize)
                {
                    // Converts the sample index to seconds, for example position 1024 at 2048 Hz
                    // draws the line at 0.5 s.
                    var triggerPoint = CurrentTrigger.RealTriggerPosition / Oscillogram.SelectedSamplingRate.Frequency;
                    view?.DrawVerticalLine(triggerPoint);
                }

                // Zooms the plot to the signals stored with the current data, which may be null
                // before any capture.
                view?.Oscillo.OscilloscopeZoomExtents(OscilloscopeSignals, Oscillogram.Data?.ChannelSignals);
            });
        }

        /// <summary>
        /// Reads the first two bytes as a 16-bit number, signed or unsigned as the signal requires,
        /// then multiplies by its scale; bytes FF FF give -1 times scale when signed and 65535
        /// times scale when unsigned.
        /// </summary>
        private static double RecalculateValue(byte[] value, OscilloscopeSignal signal)
        {
            return signal.SignedValue
                ? BitConverter.ToInt16(value, 0) * signal.Scale
                : BitConverter.ToUInt16(value, 0) * signal.Scale;
        }

        /// <summary>
        /// Rounds the value to an unsigned 16-bit integer and returns its bits as 0 or 1 bytes,
        /// least significant first; 5 gives 1,0,1 and then zeros, and a value outside 0 to 65535
        /// makes Convert.ToUInt16 throw OverflowException.
        /// </summary>
        private static byte[] Get16BoolsFromChannelValue(double data)
        {
            return Array.ConvertAll(new BitArray(BitConverter.GetBytes(Convert.ToUInt16(data))).Cast<bool>().ToArray(), b => b ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// Each channel series is named after its signal's abbreviation, which RedrawLogicAnalyzer
        /// later uses to find the channel of a logic bit.
        /// </summary>
        private void ClearDataSeries()
        {
            for (var i = 0; i < 4; i++)
            {
                Oscillogram.ChannelsData[i] = new XyDataSeries<double, double> { SeriesName = SelectedSignals[i].Abbreviation };
            }

            NotifyOfPropertyChange(()=> Oscillogram.ChannelsData);
            // The X range spans the 2048 samples, for example 0 to 2.047 s at 1000 Hz.
            XAxisRange = new DoubleRange(0, 2047 / Oscillogram.SelectedSamplingRate.Frequency);
        }

        protected void RaiseOscillogramReceived()
        {
            OscillogramReceived?.OnUIThread();
        }

        #endregion Methods
        #region Events handlers

        /// <summary>
        /// Only external asynchronous transfers are handled; internal mode or a non-async mode is
        /// ignored.
        /// </summary>
        private void OnDataTransferringStarted()
        {
            if (_drive.OscilloscopeMode.HasFlag(OscilloscopeMode.Internal) ||
                !_drive.OscilloscopeMode.HasFlag(OscilloscopeMode.Async))
                return;

            // Monitoring is marked stopped while the device sends its recorded data.
            IsStarted = false;
            Execute.OnUIThread(() =>
            {
                _dialogManager.ShowProgressDialog("Progress_OscillogramDownloadTitle".Localize(),
                    "Progress_OscillogramDownload".Localize());
            });

            // The timer is armed here as well, so the received data is processed even if no
            // DataReceived arrives within 300 ms; it relies on the timer created in
            // StartOscilloscope.
            _timer.Stop();
            _timer.Start();
        }

        /// <summary>
        /// Runs for each incoming packet under the same mode filter as the transfer start.
        /// </summary>
        private void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (_drive.OscilloscopeMode.HasFlag(OscilloscopeMode.Internal) ||
                !_drive.OscilloscopeMode.HasFlag(OscilloscopeMode.Async))
                return;

            // The queue is shared with OnLastDataReceived on the timer thread, so both lock the
            // same object.
            lock (this)
            {
                foreach (var data in e.Data)
                {
                    _buffer.Enqueue(data);
                }
            }

            // Each packet restarts the quiet-period timer, so OnLastDataReceived runs only after
            // 300 ms with no data.
            _timer.Stop();
            _timer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread once the timer elapses; holding the lock keeps late packets
        /// out of the queue while it is read and cleared.
        /// </summary>
        private void OnLastDataReceived(object sender, ElapsedEventArgs e)
        {
            lock (this)
            {
                // The timer is used once per capture; StartOscilloscope makes a new one.
                _timer.Dispose();
                // With fewer than 8192 entries, four channels of 2048, the drive's current packet
                // is added too, skipping null entries.
                if (_buffer.Count < 2048 * 4)
                {
                    foreach (var data in _drive.DataPacket)
                    {
                        if (data != null)
                            _buffer.Enqueue(data);
                    }
                }

                // Marks the transfer as finished on the drive.
                _drive.IsDataTransfer = false;

                // If GetValidNonScaledPoints throws, nothing is drawn and the download dialog is
                // closed.
                var pointsData = new IncomingData[4][];
                try
                {
                    // The queue is cleared only after a successful split, so a failure leaves its
                    // contents in place.
                    pointsData = DataAnalyzer.GetValidNonScaledPoints(_buffer.ToArray());
                    _buffer.Clear();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    _dialogManager.CloseProgressDialogImmediately();
                    return;
                }

                // Order matters: series are reset before drawing, and the real trigger position is
                // read before the marker that uses it is drawn.
                ClearDataSeries();
                UpdateTriggerPosition();
                DrawOscillogram(pointsData);
                OscillogramReceived?.OnUIThread();
                VisualizeTrigger();

                Logger.Info("Oscillogram was obtained and drawn");
            }
        }

        /// <summary>
        /// Runs on connection status changes but acts only once the drive is offline, marking a
        /// running oscilloscope stopped.
        /// </summary>
        private void OnConnectionClosed()
        {
            lock (this)
            {
                if (_drive.IsOnline)
                    return;

                if (IsStarted && !IsReadonlyMode)
                    IsStarted = false;
            }
        }

        /// <summary>
        /// New responses reset the range to 0 up to the highest frequency, which the ResponseRange
        /// setter then clamps for the chosen axis type; the title and both Bode X axes are
        /// refreshed to match.
        /// </summary>
        protected void OnResponseUpdated()
        {
            ResponseRange = new DoubleRange(0, Oscillogram.BodeMagnitude.XValues.Last());

            NotifyOfPropertyChange(()=> AmplitudeTitle);
            (GetView() as AsyncOscilloscopeView)?.BodeDiagram.BodeMagnitudeSurface.ViewportManager.ZoomExtentsX();
            (GetView() as AsyncOscilloscopeView)?.BodeDiagram.BodePhaseSurface.ViewportManager.ZoomExtentsX();
        }

        /// <summary>
        /// Disposes the capture timer, if any, when the screen is deactivated.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, System.Threading.CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            _timer?.Dispose();
        }

        /// <summary>
        /// Detaches every drive and oscillogram handler attached in the constructor, plus the
        /// timer's handler, once the drive goes away.
        /// </summary>
        private void OnDriveDeactivated()
        {
            if(_timer != null)
                _timer.Elapsed -= OnLastDataReceived;
            Oscillogram.ResponseUpdated -= OnResponseUpdated;
            _drive.Synchronized -= OnDriveUpdated;
            _drive.DataReceived -= OnDataReceived;
            _drive.DataTransferStarted -= OnDataTransferringStarted;
            _drive.Deactivated -= OnDriveDeactivated;
            _drive.ConnectionStatusChanged -= OnConnectionClosed;
        }

        #endregion Events handlers
        #region Logic analyzer

        public ObservableCollection<AxisModel> LogicAxes
        {
            get => _logicAxes;
            set => Set(ref _logicAxes, value);
        }

        public ObservableCollection<IRenderableSeries> LogicSeries
        {
            get => _logicSeries;
            set => Set(ref _logicSeries, value);
        }

        public ObservableCollection<LogicOscilloscopeSignal> LogicSignals
        {
            get => _logicSignals;
            set => Set(ref _logicSignals, value);
        }

        /// <summary>
        /// Returns a new collection each time, holding the gathered logic signals minus those
        /// already shown, so the stored list itself is never filtered.
        /// </summary>
        public ObservableCollection<LogicOscilloscopeSignal> AvailableLogicSignals
        {
            get
            {
                if (_availableLogicSignals == null)
                    return new ObservableCollection<LogicOscilloscopeSignal>();
                return new ObservableCollection<LogicOscilloscopeSignal>(_availableLogicSignals.Where(signal => !SelectedLogicSignals.Contains(signal)));
            }
            set => Set(ref _availableLogicSignals, value);
        }

        public ObservableCollection<LogicOscilloscopeSignal> SelectedLogicSignals
        {
            get => _selectedLogicSignals;
            set => Set(ref _selectedLogicSignals, value);
        }

        public bool LogicSignalSelectionEnable
        {
            get => _logicSignalSelectionEnable;
            set => Set(ref _logicSignalSelectionEnable, value);
        }

        public LogicOscilloscopeSignal SelectedLogicSignal
        {
            get => _selectedLogicSignal;
            set => Set(ref _selectedLogicSignal, value);
        }

        public AnnotationCollection LogicAnnotations
        {
            get => _logicAnnotations;
            set => Set(ref _logicAnnotations, value);
        }

        /// <summary>
        /// Starts the analyzer empty with selection disabled; only the logic signal definitions
        /// come from the database.
        /// </summary>
        protected void InitializeLogicAnalyzer(IDatabaseContext db)
        {
            LogicAxes = new ObservableCollection<AxisModel>();
            LogicSeries = new ObservableCollection<IRenderableSeries>();
            LogicSignals = db.LogicOscilloscopeSignals.Local.ToObservableCollection();
            SelectedLogicSignals = new ObservableCollection<LogicOscilloscopeSignal>();
            LogicSignalSelectionEnable = false;
            LogicAnnotations = new AnnotationCollection();
        }

        /// <summary>
        /// Refreshes the choice list before opening selection so it excludes signals shown
        /// meanwhile.
        /// </summary>
        public void SelectSignal()
        {
            NotifyOfPropertyChange(()=> AvailableLogicSignals);
            LogicSignalSelectionEnable = true;
        }

        public void StopSelectSignal()
        {
            LogicSignalSelectionEnable = false;
        }

        /// <summary>
        /// Does nothing without a chosen signal; otherwise it adds it, closes selection, rebuilds
        /// the analyzer and refreshes the remaining choices.
        /// </summary>
        public void AddLogicSignal()
        {
            if (SelectedLogicSignal != null)
            {
                SelectedLogicSignals.Add(SelectedLogicSignal);
                LogicSignalSelectionEnable = false;
                SelectedLogicSignal = null;
                RedrawLogicAnalyzer();
                NotifyOfPropertyChange(()=> AvailableLogicSignals);
            }
        }

        /// <summary>
        /// Names every bit series of all four channels after the logic signal defined for that
        /// channel's signal and bit number, or null when none is defined.
        /// </summary>
        protected void FillLogicSignalsSeriesName()
        {
            for (int indexSignal = 0; indexSignal < 4; ++indexSignal)
            {
                for (int bitNumber = 0; bitNumber < 16; ++bitNumber)
                {
                    Oscillogram.LogicSignals[indexSignal][bitNumber].SeriesName = 
                        LogicSignals.FirstOrDefault(
                            logic => logic.IndexSW == SelectedSignals[indexSignal].IndexSW && logic.BitNumber == bitNumber)
                            ?.Abbreviation;
                }
            }
        }

        /// <summary>
        /// Gathers the bit signals of every logic channel in IndexSW order without duplicates, so
        /// two channels with the same signal add its bits once; it also closes selection.
        /// </summary>
        protected void UpdateAvailableLogicSignals()
        {
            StopSelectSignal();
            AvailableLogicSignals = new ObservableCollection<LogicOscilloscopeSignal>();

            foreach (var baseSignal in SelectedSignals.OrderBy(s => s.IndexSW))
            {
                if (baseSignal.IsLogic)
                {
                    for (int i = 0; i < LogicSignals.Count; ++i)
                    {
                        // Entries are added to the stored list directly, since the getter returns
                        // a filtered copy.
                        if (LogicSignals[i].IndexSW == baseSignal.IndexSW && !_availableLogicSignals.Contains(LogicSignals[i]))
                        {
                            _availableLogicSignals.Add(LogicSignals[i]);
                        }
                    }
                }
            }

            // Removes shown signals whose channel no longer carries them; i is stepped back after
            // each removal so the element that moved into that slot is not skipped.
            for (int i = 0; i < SelectedLogicSignals.Count; ++i)
            {
                if (!_availableLogicSignals.Contains(SelectedLogicSignals[i]))
                {
                    SelectedLogicSignals.Remove(SelectedLogicSignals[i]);
                    --i;
                }
            }
        }

        /// <summary>
        /// Adds one axis, one horizontal line, one label and one series that share a color and tag
        /// index; the label's full name is taken from SelectedLogicSignals at that index, so calls
        /// must come in that list's order.
        /// </summary>
        private void AddNewLogicSignal(IXyDataSeries<double, byte> signalSeries)
        {

            // The index is the count of axes before this one, so the first signal gets 0, the
            // second 1, and so on.
            int colorAndTagIndex = LogicAxes.Count;

            LogicAxes.Add(LogicSignalHelper.CreateAxisModel(colorAndTagIndex));
            LogicAnnotations.Add(LogicSignalHelper.CreateHorizontalLine(colorAndTagIndex));
            LogicAnnotations.Add(LogicSignalHelper.CreateSeriesLabel(signalSeries.SeriesName, SelectedLogicSignals[LogicAxes.Count - 1].FullName, colorAndTagIndex));
            LogicSeries.Add(LogicSignalHelper.CreateSeries(signalSeries, colorAndTagIndex));
        }

        /// <summary>
        /// Rebuilds the analyzer from scratch rather than patching it, so removed or renamed
        /// signals leave nothing behind.
        /// </summary>
        protected void RedrawLogicAnalyzer()
        {
            LogicAxes = new ObservableCollection<AxisModel>();
            LogicSeries = new ObservableCollection<IRenderableSeries>();
            LogicAnnotations = new AnnotationCollection();

            foreach (var signal in SelectedLogicSignals)
            {
                // The bit series is found through its channel: the base signal's abbreviation
                // matches a channel series name, and that channel's index selects the row of bit
                // series.
                var baseSignal = OscilloscopeSignals.FirstOrDefault(sig => sig.IndexSW == signal.IndexSW);
                var valueSignal = Oscillogram.ChannelsData.FirstOrDefault(data => data.SeriesName == baseSignal?.Abbreviation);
                int signalIndex = Oscillogram.ChannelsData.IndexOf(valueSignal);

                AddNewLogicSignal(Oscillogram.LogicSignals[signalIndex][signal.BitNumber]);
            }
        }

        /// <summary>
        /// Removes the signal that raised the request, then refreshes the choices and rebuilds the
        /// analyzer so indexes and colors stay consecutive.
        /// </summary>
        public void OnLogicSignalRequestRemove(object sender)
        {
            SelectedLogicSignals.Remove((LogicOscilloscopeSignal)sender);
            NotifyOfPropertyChange(()=> AvailableLogicSignals);
            RedrawLogicAnalyzer();
        }

        #endregion Logic analyzer
        #region Private fields

        private static readonly Logger Logger = NLog.LogManager.GetLogger("AsyncOscilloscope");
        private readonly IDialogManager _dialogManager;
        private Parameter _triggerType;
        private Parameter _triggerSource;
        private Parameter _triggerLevel;
        private Parameter _triggerPosition;
        private Parameter _recordingFrequency;
        /// <summary>
        /// Holds the received packets of one transfer; it is touched only under lock(this).
        /// </summary>
        private readonly Queue<IncomingData> _buffer;
        /// <summary>
        /// Created by StartOscilloscope and disposed after each capture or on deactivation.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// The Bode frequency range shown before any response arrives.
        /// </summary>
        private DoubleRange _responseRange = new DoubleRange(1, 100);
        private Trigger _currentTrigger;
        /// <summary>
        /// False while ActualizeOscilloscope repopulates settings, so change handlers don't write
        /// back to the device.
        /// </summary>
        private bool _isInitialized;
        private bool _useLogarithmicAxis;
        private AsyncOscillogram _oscillogram;
        //LogicAnalyzer
        private ObservableCollection<AxisModel> _logicAxes;
        private ObservableCollection<IRenderableSeries> _logicSeries;
        private ObservableCollection<LogicOscilloscopeSignal> _logicSignals;
        private ObservableCollection<LogicOscilloscopeSignal> _selectedLogicSignals;
        private bool _logicSignalSelectionEnable;
        private LogicOscilloscopeSignal _selectedLogicSignal;
        private ObservableCollection<LogicOscilloscopeSignal> _availableLogicSignals;
        private AnnotationCollection _logicAnnotations;

        #endregion Private fields
    }
}
