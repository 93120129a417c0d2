/*
 * Records one or more oscillograms from the drive's internal asynchronous oscilloscope. Each
 * public Take method first calls Initialize, which reads channel selections, sampling rate and
 * trigger settings from drive parameters and the database. CreateOscillogram then prepares the
 * trigger, calls Start to clear the buffer and begin monitoring, fires the trigger, and polls
 * every 50 ms until OscillogramData is set or the wait ends. Meanwhile DataReceived events fill
 * _buffer and restart a 300 ms one-shot timer; when it expires, OnLastDataReceived parses the
 * buffer through DataAnalyzer, reads the real trigger position and publishes OscillogramData,
 * which ends the poll. Start and Stop act only while IsInitialized is true, so Initialize must
 * come first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using QuataTix.Events;
using QuataTix.Exceptions;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Helpers;
using QuataTix.Models.BusinessLogic.Oscillography.Triggers;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using NLog;
using Timer = System.Timers.Timer;
using DataReceivedEventArgs = QuataTix.Events.DataReceivedEventArgs;

namespace QuataTix.Models.BusinessLogic.Oscillography
{
    internal class InternalOscilloscope : IInternalOscilloscope
    {
        private static readonly Logger Logger = LogManager.GetLogger("InternalOscilloscope");

        private readonly IDrive _drive;
        private readonly IDatabaseContext _db;
        private Timer _timer;
        /// <summary>
        /// OnDataReceived and OnLastDataReceived both touch this queue under lock(this); the timer
        /// handler runs on a thread-pool thread.
        /// </summary>
        private readonly Queue<IncomingData> _buffer;
        /// <summary>
        /// Recording wait limit for the overload without a token, and for a transfer still
        /// arriving at a cancellation or timeout, in milliseconds.
        /// </summary>
        private const int Timeout = 14000;
        /// <summary>
        /// Samples per channel; four channels make a complete set of 8192.
        /// </summary>
        private const int OscilloscopeMaxPoints = 2048;

        public InternalOscilloscope(IDrive drive, IDatabaseContext db)
        {
            _drive = drive;
            _db = db;
            _buffer = new Queue<IncomingData>();
            // The handlers are attached for every drive mode, so OnDataReceived itself ignores
            // events outside internal asynchronous mode.
            _drive.DataReceived += OnDataReceived;
            _drive.DataTransferStarted += OnDataTransferringStarted;
        }

        /// <summary>
        /// Set only by CreateOscillogramData on the timer thread and reset to null by Initialize
        /// and Start; a non-null value is the ready signal the polling loops wait for.
        /// </summary>
        private AsyncOscillogramData OscillogramData { get; set; }
        private List<OscilloscopeSignal> SelectedSignals { get; set; }
        private SamplingRate SelectedSamplingRate { get; set; }
        private Trigger Trigger { get; set; }

        public bool IsInitialized { get; private set; }

        private bool IsOscillogramReady() => OscillogramData != null;

        #region Получение осциллограммы

        private async Task PrepareTrigger()
        {
            Logger.Trace("Trigger preparation");
            // Preparation runs before Start, so a failure here leaves monitoring untouched.
            if (!await Trigger.Self.Prepare())
            {
                Logger.Error("Failed to prepare before fire the trigger");
                throw new OscilloscopeException("Cannot prepare trigger");
            }
        }

        private async Task FireTrigger()
        {
            Logger.Trace("Trigger fire");
            if (!await Trigger.Self.Fire())
            {
                Logger.Error("Failed to fire the trigger");
                // Monitoring was started for this recording, so it stops with the failed fire.
                Stop();
                throw new OscilloscopeException("Cannot fire trigger");
            }
        }

        private async Task CleanUpTrigger()
        {
            Logger.Trace("Trigger cleanup");
            if (!await Trigger.Self.CleanUp())
            {
                Logger.Error("Failed to cleanup after fire the trigger");
                throw new OscilloscopeException("Cannot cleanup trigger");
            }
        }

        private async Task<AsyncOscillogramData> CreateOscillogram()
        {
            await PrepareTrigger();

            Logger.Trace("Starting oscilloscope");
            Start();

            await FireTrigger();

            // The wait lasts about 14 s at most, plus up to one 50 ms delay.
            Stopwatch watch = Stopwatch.StartNew();
            while (!IsOscillogramReady() && watch.ElapsedMilliseconds <= Timeout)
            {
                await Task.Delay(50);
            }

            // Cleanup runs before the result is checked, so the trigger is cleaned up on timeout
            // as well as on success; only the failure paths call Stop.
            await CleanUpTrigger();

            if (OscillogramData == null)
            {
                Logger.Trace("Failed to take oscillogram (timeout)");
                Stop();
                throw new OscilloscopeException($"Failed to take oscillogram (timeout)");
            }

            Logger.Trace("Completed to obtain the oscillogram");

            return OscillogramData;
        }

        private async Task<AsyncOscillogramData> CreateOscillogram(CancellationToken token)
        {
            await PrepareTrigger();

            Logger.Trace("Starting oscilloscope");
            Start();

            await FireTrigger();

            // Without a timeout, this waits only for data or cancellation.
            while (!IsOscillogramReady() && !token.IsCancellationRequested)
            {
                await Task.Delay(50);
            }

            if (token.IsCancellationRequested)
            {
                // Осциллограмма близка по готовности осталась меньше, чем время таймера таймаута
                // The wait is bounded like a recording, since no oscillogram comes when building
                // it fails.
                if (_drive.IsDataTransfer)
                {
                    var wait = Stopwatch.StartNew();
                    while (!IsOscillogramReady() && wait.ElapsedMilliseconds <= Timeout)
                    {
                        await Task.Delay(50);
                    }
                }

                // Even if the oscillogram became ready during the bounded wait, it is discarded
                // and cancellation is still reported.
                await CleanUpTrigger();
                Stop();
                Logger.Trace("Cancel oscillogram creation");
                throw new TaskCanceledException();
            }

            await CleanUpTrigger();
            Logger.Trace("Completed to obtain the oscillogram");

            return OscillogramData;
        }

        private async Task<AsyncOscillogramData> CreateOscillogram(CancellationToken token, TimeSpan timeout)
        {
            await PrepareTrigger();

            Logger.Trace("Starting oscilloscope");
            Start();

            await FireTrigger();

            Stopwatch watch = Stopwatch.StartNew();
            while (!IsOscillogramReady() && !token.IsCancellationRequested && watch.Elapsed <= timeout)
            {
                await Task.Delay(50);
            }

            // Cancellation takes precedence over timeout when both hold; data that is ready by the
            // timeout is taken.
            if (token.IsCancellationRequested || watch.Elapsed >= timeout && !IsOscillogramReady())
            {
                // Осциллограмма близка по готовности осталась меньше, чем время таймера таймаута
                // The wait is bounded like a recording, since no oscillogram comes when building
                // it fails.
                if (_drive.IsDataTransfer)
                {
                    var wait = Stopwatch.StartNew();
                    while (!IsOscillogramReady() && wait.ElapsedMilliseconds <= Timeout)
                    {
                        await Task.Delay(50);
                    }
                }

                await CleanUpTrigger();
                Stop();
                Logger.Trace("Cancel oscillogram creation");

                // Both throws come after cleanup and Stop; when entry came from the timeout branch
                // the second check holds, so one of them always fires.
                if (token.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }
                if (watch.Elapsed >= timeout)
                {
                    throw new TimeoutException();
                }
            }

            await CleanUpTrigger();
            Logger.Trace("Completed to obtain the oscillogram");

            return OscillogramData;
        }

        public async Task<AsyncOscillogramData> TakeOscillogram()
        {
            // Initialize runs outside the try, so its exceptions reach the caller rather than
            // becoming null; a sampling-rate code with no matching row is one such case.
            Initialize();
            Logger.Debug("Attempt to take oscillogram");

            AsyncOscillogramData oscillogram;
            try
            {
                oscillogram = await CreateOscillogram();
            }
            catch (OscilloscopeException)
            {
                Logger.Warn("It was not possible to take an oscillogram");
                IsInitialized = false;
                // Failures come back as null rather than as exceptions, and IsInitialized is
                // cleared so a later Start or Stop without a new Initialize does nothing.
                return null;
            }

            IsInitialized = false;
            return oscillogram;
        }

        public async Task<AsyncOscillogramData> TakeOscillogram(CancellationToken token)
        {
            Initialize();
            Logger.Debug("Attempt to take oscillogram");

            AsyncOscillogramData oscillogram;
            try
            {
                oscillogram = await CreateOscillogram(token);
            }
            catch (OscilloscopeException)
            {
                Logger.Warn("It was not possible to take an oscillogram");
                IsInitialized = false;
                return null;
            }
            catch (TaskCanceledException)
            {
                Logger.Warn("Cancel oscillogram taking");
                IsInitialized = false;
                return null;
            }
            catch (TimeoutException)
            {
                Logger.Warn("Oscillogram timeout expired");
                IsInitialized = false;
                return null;
            }

            IsInitialized = false;
            return oscillogram;
        }

        public async Task<AsyncOscillogramData> TakeOscillogram(CancellationToken token, TimeSpan timeout)
        {
            Initialize();
            Logger.Debug("Attempt to take oscillogram");

            AsyncOscillogramData oscillogram;
            try
            {
                oscillogram = await CreateOscillogram(token, timeout);
            }
            catch (OscilloscopeException)
            {
                Logger.Warn("It was not possible to take an oscillogram");
                IsInitialized = false;
                return null;
            }
            catch (TaskCanceledException)
            {
                Logger.Warn("Cancel oscillogram taking");
                IsInitialized = false;
                return null;
            }
            catch (TimeoutException)
            {
                Logger.Warn("Oscillogram timeout expired");
                IsInitialized = false;
                return null;
            }

            IsInitialized = false;
            return oscillogram;
        }

        public async Task<IReadOnlyList<AsyncOscillogramData>> TakeOscillograms(int count, CancellationToken token)
        {
            // One Initialize covers all recordings; each CreateOscillogram call's Start resets
            // OscillogramData, so every iteration waits for fresh data.
            Initialize();
            Logger.Debug($"Attempt to take {count} oscillograms");

            var oscillograms = new List<AsyncOscillogramData>();
            // A count of zero or less returns an empty list.
            for (var i = 0; i < count; ++i)
            {
                Logger.Trace($"Taking #{i + 1} oscillogram");

                // Cancellation is checked only between recordings; a cancel or any failed
                // recording returns null and discards those already taken.
                if (token.IsCancellationRequested)
                {
                    Logger.Trace("Operation has been canceled");
                    return null;
                }

                try
                {
                    oscillograms.Add(await CreateOscillogram());
                }
                catch (OscilloscopeException)
                {
                    Logger.Warn("It was not possible to take an oscillograms");
                    return null;
                }
            }

            IsInitialized = false;

            return oscillograms;
        }
        #endregion

        private void Initialize()
        {
            OscillogramData = null;

            SelectedSignals = new List<OscilloscopeSignal>();
            for (var i = 1; i <= 4; ++i)
            {
                // Each CHnSEL parameter picks, by IndexSW, the signal on channel n; FirstOrDefault
                // adds null when no signal matches.
                SelectedSignals.Add(_db.OscilloscopeSignals.Local.FirstOrDefault(os => os.IndexSW == _drive.GetParameter($"CH{i}SEL").Value));
            }

            int recordingFrequency = Convert.ToInt32(_drive.GetParameter("RCFREQ").Value);
            SelectedSamplingRate = _db.SamplingRates.Local.First(r => r.AsyncCode == recordingFrequency);

            // TRGSRC is 1-based: value 1 selects SelectedSignals[0], and values outside 1–4 throw.
            var selectedTriggerChannel = Convert.ToInt32(_drive.GetParameter("TRGSRC").Value);
            Trigger = new Trigger()
            {
                TriggerSource = new TriggerSource()
                {
                    Source = SelectedSignals[selectedTriggerChannel - 1],
                    Value = selectedTriggerChannel
                },
                TriggerType = Convert.ToInt32(_drive.GetParameter("TRGTYP").Value),
                TriggerPosition = Convert.ToUInt32(_drive.GetParameter("TRGPOS").Value),
                TriggerLevel = Convert.ToInt32(_drive.GetParameter("TRGLEV").Value),
            };

            IsInitialized = true;
        }

        private void PrepareDriveForOscillography()
        {
            // These settings put the drive into internal asynchronous mode, which is the only mode
            // OnDataReceived accepts.
            _drive.DataPacketSize = 64;
            _drive.SetParameterValue("OSCMOD", decimal.Zero);
            _drive.OscilloscopeMode = OscilloscopeMode.Async | OscilloscopeMode.Internal;
        }

        private void Start()
        {
            if (!IsInitialized)
            {
                return;
            }

            OscillogramData = null;
            // A fresh one-shot timer is created for each recording. It is not started here but by
            // the first DataReceived event, so it counts only the quiet time after data begins.
            _timer = new Timer()
            {
                Interval = 300,
                AutoReset = false
            };
            _timer.Elapsed += OnLastDataReceived;

            // Clearing before StartMonitoring keeps leftovers of an earlier recording out of this
            // one.
            _buffer.Clear();
            PrepareDriveForOscillography();
            _drive.StartMonitoring();

            Logger.Debug("Oscilloscope was started");
        }

        private void Stop()
        {
            if (!IsInitialized)
            {
                return;
            }

            // Only monitoring stops; the timer and the buffer are left as they are.
            _drive.StopMonitoring();

            Logger.Debug("Oscilloscope was stoped");
        }

        private void OnDataTransferringStarted()
        {
        }

        private void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (!_drive.OscilloscopeMode.HasFlag(OscilloscopeMode.Internal) ||
                !_drive.OscilloscopeMode.HasFlag(OscilloscopeMode.Async))
            {
                return;
            }

            lock (this)
            {
                foreach (IncomingData data in e.Data)
                {
                    _buffer.Enqueue(data);
                }
            }

            // Stop then Start restarts the 300 ms countdown on each packet; with packets at 0, 100
            // and 200 ms, OnLastDataReceived fires about 500 ms in.
            _timer.Stop();
            _timer.Start();
        }

        #region Парсинг полученных данных

        private void OnLastDataReceived(object sender, ElapsedEventArgs e)
        {
            lock (this)
            {
                // Обработка в случае неполного объема данных осциллограммы
                _timer.Dispose();
                // Fewer than 2048 × 4 = 8192 buffered samples means the set is incomplete, so the
                // non-null entries of the drive's DataPacket are appended before parsing.
                if (_buffer.Count < OscilloscopeMaxPoints * 4)
                {
                    foreach (var data in _drive.DataPacket)
                    {
                        if (data != null)
                        {
                            _buffer.Enqueue(data);
                        }
                    }
                }
                // IsDataTransfer is cleared before parsing, so it is cleared even when parsing
                // fails.
                _drive.IsDataTransfer = false;

                var validData = new IncomingData[4][];
                // If parsing throws, no oscillogram is published, and the callers' wait ends
                // without one.
                try
                {
                    validData = DataAnalyzer.GetValidNonScaledPoints(_buffer.ToArray());
                    // The buffer is cleared only after a successful parse; on failure its content
                    // stays until the next Start clears it.
                    _buffer.Clear();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    return;
                }

                // The real trigger position is read before CreateOscillogramData copies Trigger
                // into TriggerData. Publishing OscillogramData comes last because it ends the
                // callers' wait.
                UpdateTriggerPosition();
                CreateOscillogramData(validData);

                Logger.Info("Oscillogram data were obtained");
            }
        }

        private void CreateOscillogramData(IReadOnlyList<IncomingData[]> validData)
        {
            var comparer = new IndexBSComparer();
            // ToDictionary throws on a repeated Abbreviation, and ChannelSignals and SeriesNames
            // read every selected signal, so a null entry from Initialize throws here.
            OscillogramData = new AsyncOscillogramData()
            {
                ChannelSignals = SelectedSignals.Select(s => s.IndexSW).ToList(),
                SamplingRate = Convert.ToInt32((_drive.GetParameter("RCFREQ").Value)),
                ChannelsData = GetPoints(validData),
                SeriesNames = SelectedSignals.Select(s => s.Abbreviation).ToList(),
                Trigger = new TriggerData(Trigger),
                PostReceiveParametersValues = _drive.Parameters
                                                    .OrderBy(p => p.IndexBS, comparer)
                                                    .ToDictionary(p => p.Abbreviation,
                                                                  p => p.Value)
            };
        }

        private void UpdateTriggerPosition()
        {
            var trgpos = _drive.GetParameter("OSCTRG");
            // OSCTRG is synced from the device first, so the value read below is the device's
            // current one.
            _drive.SyncParameter(trgpos, Direction.FromDevice);

            Trigger.RealTriggerPosition = Convert.ToUInt32(trgpos.Value);
        }

        private DataPoint[][] GetPoints(IReadOnlyList<IncomingData[]> data)
        {
            // Here save converted data
            var points = new DataPoint[4][];

            int channelsCount = 4;
            for (var channelIndex = 0; channelIndex < channelsCount; ++channelIndex)
            {
                var channelPoints = new DataPoint[OscilloscopeMaxPoints];

                for (var i = 0; i < channelPoints.Length; ++i)
                {
                    // Each channel array is read at all 2048 positions, so every channel needs a
                    // full array from FillEmptySpaces. RecalculateValue of that channel's selected
                    // signal turns the raw value bytes into the point value.
                    channelPoints[i] = new DataPoint
                    {
                        Time = i / SelectedSamplingRate.Frequency,
                        Value = SelectedSignals[channelIndex].RecalculateValue(data[channelIndex][i].AsyncValue),
                    };
                }

                points[channelIndex] = channelPoints;
            }

            return points;
        }
        #endregion
    }
}
