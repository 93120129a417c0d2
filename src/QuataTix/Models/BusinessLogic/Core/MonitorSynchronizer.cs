/*
 * Reads from the device, on a background thread, each drive parameter whose group has the English
 * name "Monitor", and raises Synchronized after each pass. The rate comes from the
 * MonitorUpdateFrequency setting. Start launches the thread and Stop ends the loop after its
 * current wait and pass. Suspend and Resume make a pass skip every parameter. Passes are skipped
 * while the drive is offline, and single parameters are skipped while it is in data transfer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;
using NLog;
using WPFLocalizeExtension.Engine;

namespace QuataTix.Models.BusinessLogic.Core
{
    public class MonitorSynchronizer : IStateSynchronizer
    {
        public event Action Synchronized;

        private volatile bool _isStarted;
        private readonly IEnumerable<Parameter> _monitorParameters;
        private readonly IDrive _drive;
        private readonly Thread _syncThread;
        private readonly int _period;
        private volatile bool _isSuspend;
        private static readonly Logger Logger = LogManager.GetLogger("MonitorSynchonizer");

        public MonitorSynchronizer(IDrive drive)
        {
            _drive = drive;
            _syncThread = new Thread(Synchronize)
            {
                Name = "MonitorSynchonizerThread",
                Priority = ThreadPriority.Normal,
                CurrentCulture = LocalizeDictionary.Instance.Culture,
                CurrentUICulture = LocalizeDictionary.Instance.Culture,
                IsBackground = true
            };
            // Where is deferred, so the filter runs again over _drive.Parameters on every pass.
            _monitorParameters = _drive.Parameters.Where(p => p.Group.NameEng == "Monitor");
            _period = GetPeriod();
        }

        private static int GetPeriod()
        {
            // Frequency is in Hz: the default 1.0 gives 1000 ms and 4 gives 250 ms. Anything above
            // 20 is capped at 50 ms, and a value near zero gives 100 s.
            var frequency = ApplicationSettings.GetSettingByKey("MonitorUpdateFrequency", 1.0);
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
                // apart. With period 250 and a 70 ms Update, 180 ms are left. The first pass waits
                // the full period because totalWatch has not run yet.
                var notSpentTime = _period - totalWatch.ElapsedMilliseconds;
                // Leaves at least 16 ms between passes, even when Update overran the period.
                var sleepTime = notSpentTime > 16 ? notSpentTime : 16;
                singleWatch.Restart();
                while (singleWatch.ElapsedMilliseconds < sleepTime)
                {
                    // Sleeping in 20 ms steps can overshoot sleepTime by up to one step. Stop is
                    // noticed only after the whole wait.
                    Thread.Sleep(20);
                }
                totalWatch.Restart();
                // While offline, the loop keeps waiting one period per turn without reading, and
                // Synchronized is not raised.
                if (!_drive.IsOnline) continue;
                try
                {
                    Update();
                }
                catch (Exception e)
                {
                    // A failing pass is logged, and the loop goes on with the next period.
                    Logger.Warn(e);
                }
            }
        }

        private void Update()
        {
            foreach (var parameter in _monitorParameters)
            {
                // Checked for each parameter, so Suspend, Stop or a starting transfer takes effect
                // in the middle of a pass.
                if (_isSuspend || !_isStarted || _drive.IsDataTransfer) continue; // Data transfer check
                if (_drive.SyncParameter(parameter, Direction.FromDevice))
                {
                    continue;
                }
                // Прерывать синхронизацию из-за провала несущественного параметра нельзя
                if (!_drive.IsOnline) continue;
                Logger.Debug($"Could not synchronize monitor parameter: {parameter.IndexBS} - {parameter.Description.InvariantName} ({parameter.Abbreviation} - 0x{parameter.IndexSW:X2})");
            }
            // Raised after every pass that runs, even one in which every parameter was skipped.
            Synchronized?.Invoke();
        }
    }
}
