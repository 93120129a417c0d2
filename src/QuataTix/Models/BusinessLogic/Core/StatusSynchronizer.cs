/*
 * Keeps the drive's status flags current on a background thread. Each pass reads from the device
 * every parameter whose IndexSW appears in any entry of drive.Statuses, copies the matching bit of
 * its value into those statuses, then raises Synchronized. The rate comes from the
 * StatusUpdateFrequency setting. Start launches the thread, Stop ends the loop after its current
 * wait and pass, and Suspend and Resume make a pass skip every parameter. Passes are skipped while
 * the drive is offline.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.POCO;
using NLog;
using WPFLocalizeExtension.Engine;

namespace QuataTix.Models.BusinessLogic.Core
{
    public class StatusSynchronizer : IStateSynchronizer
    {
        public event Action Synchronized;

        private volatile bool _isStarted;
        private readonly IEnumerable<Parameter> _statusParameters;
        private readonly IDrive _drive;
        private readonly Thread _syncThread;
        private readonly int _period;
        private volatile bool _isSuspend;
        private static readonly Logger Logger = LogManager.GetLogger("StatusSynchronizer");

        public StatusSynchronizer(IDrive drive)
        {
            _drive = drive;
            _syncThread = new Thread(Synchronize)
            {
                Name = "StatusSynchonizerThread",
                Priority = ThreadPriority.Normal,
                CurrentCulture = LocalizeDictionary.Instance.Culture,
                CurrentUICulture = LocalizeDictionary.Instance.Culture,
                IsBackground = true
            };
            // Joins parameters to statuses on IndexSW. Distinct keeps a parameter shared by
            // several status bits from being read more than once per pass. The query is deferred
            // and runs again on each pass.
            _statusParameters = (from p in drive.Parameters from sp in drive.Statuses where sp.IndexSW == p.IndexSW select p).Distinct();
            _period = GetPeriod();
        }

        private static int GetPeriod()
        {
            // The default 10 Hz gives 100 ms and 4 Hz gives 250 ms. Anything above 20 is capped at
            // 50 ms, and a value near zero gives 100 s.
            var frequency = ApplicationSettings.GetSettingByKey("StatusUpdateFrequency", 10.0);
            if (System.Math.Abs(frequency) < 0.01) return 100 * 1000; // 100 seconds
            if (System.Math.Abs(frequency) > 20) return 50;
            return Convert.ToInt32(1000.0 / frequency);
        }


        public void Start()
        {
            _isStarted = true;
            // The thread object is created once, so calling Start again after Stop throws
            // ThreadStateException.
            _syncThread.Start();
        }

        public void Stop()
        {
            _isStarted = false;
        }

        public void Suspend()
        {
            if (_isStarted) _isSuspend = true;
        }

        public void Resume()
        {
            if (_isStarted) _isSuspend = false;
        }

        private void Synchronize()
        {
            var totalWatch = new Stopwatch();
            var singleWatch = new Stopwatch();
            while (_isStarted)
            {
                // Subtracts the time since the last pass started, so passes begin about one period
                // apart. The first pass waits the full period because totalWatch has not run yet,
                // and the floor below keeps at least 16 ms.
                var notSpentTime = _period - totalWatch.ElapsedMilliseconds;
                var sleepTime = notSpentTime > 16 ? notSpentTime : 16;
                singleWatch.Restart();
                while (singleWatch.ElapsedMilliseconds < sleepTime)
                {
                    // Sleeping in 20 ms steps can overshoot sleepTime by up to one step. Stop is
                    // noticed only after the whole wait.
                    Thread.Sleep(20);
                }
                totalWatch.Restart();
                if (!_drive.IsOnline) continue;
                try
                {
                    Update();
                }
                catch (Exception e)
                {
                    // A failing pass, such as a missing bit, is logged, and the loop goes on with
                    // the next period.
                    Logger.Warn(e);
                }
            }
        }

        private void Update()
        {
            foreach (var statusParameter in _statusParameters)
            {
                // Skipping a parameter also skips its bit copy, so its statuses keep their
                // previous values.
                if (_isSuspend || !_isStarted || _drive.IsDataTransfer) continue; // Data transfer check
                // A failed read does not end the pass. It is logged only while the drive is still
                // online.
                if (!_drive.SyncParameter(statusParameter, Direction.FromDevice) && _drive.IsOnline) // Прерывать синхронизацию из-за провала несущественного параметра нельзя
                {
                    Logger.Debug($"Could not synchronize status parameter: {statusParameter.IndexBS} - {statusParameter.Description.InvariantName} ({statusParameter.Abbreviation} - 0x{statusParameter.IndexSW:X2})");
                }
                // Runs even after a failed read, so the statuses are refreshed from whatever value
                // the parameter holds at that moment.
                var bits = statusParameter.GetValueBits();
                var statuses = _drive.Statuses.Where(sp => sp.IndexSW == statusParameter.IndexSW);
                foreach (var status in statuses)
                {
                    // Each status takes the bit at its own BitNumber, so several statuses can
                    // share one parameter, such as bits 0 and 3 of the same IndexSW.
                    status.Value = bits[status.BitNumber];
                }
            }
            
            // Raised after every pass that runs, even one in which every parameter was skipped.
            Synchronized?.Invoke();
        }
    }
}
