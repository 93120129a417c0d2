/*
 * Exposes a drive's live monitor values and four status flags for display. The constructor looks
 * up sixteen parameters and four statuses by name once, then subscribes to the drive's
 * MonitorUpdated and StatusUpdated events. On each monitor update the two DACHA/DACHB values are
 * rescaled into display strings. On each status update the drive's online state and the four
 * status values are copied into bindable bool properties. The parameters need no handler of their
 * own; the view reads them directly, while the strings and flags change only when the events fire.
 */
using System;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.POCO;

namespace QuataTix.ViewModels.Workspace
{
    public class DriveMonitorViewModel : LocalizedScreen
    {
        private readonly IDrive _drive;
        /// <summary>
        /// Status objects are fetched once and kept. UpdateStatus reads their current Value on
        /// every event instead of looking them up by name again.
        /// </summary>
        private readonly Status _pwronStatus;
        private readonly Status _mstaStatus;
        private readonly Status _svdryStatus;
        private readonly Status _svenStatus;
        private bool _isOnline;
        private bool _pwron;
        private bool _msta;
        private bool _svdry;
        private bool _sven;
        private string _dachaConverted;
        private string _dachbConverted;

        public DriveMonitorViewModel(IDrive drive)
        {
            _drive = drive;
            VSet = _drive.GetParameter("VSET");
            ISet = _drive.GetParameter("ISET");
            TSet = _drive.GetParameter("TSET");
            PSet = _drive.GetParameter("PSET");
            VAct = _drive.GetParameter("VACT");
            IAct = _drive.GetParameter("IACT");
            TAct = _drive.GetParameter("TACT");
            PAct = _drive.GetParameter("PACT");
            AInVol = _drive.GetParameter("AINVOL");
            PinFrq = _drive.GetParameter("PINFRQ");
            PErr = _drive.GetParameter("PERR");
            Vdc = _drive.GetParameter("VDC");
            Theta = _drive.GetParameter("THETA");
            Dacha = _drive.GetParameter("DACHA");
            Dachb = _drive.GetParameter("DACHB");
            Ntc = _drive.GetParameter("NTC");
            _pwronStatus = _drive.GetStatus("PWRON");
            _svenStatus = _drive.GetStatus("SVEN");
            _svdryStatus = _drive.GetStatus("SVDRY");
            _mstaStatus = _drive.GetStatus("MSTA");
            // Both strings start as "0" so the view shows a number before the first MonitorUpdated
            // event arrives.
            _dachaConverted = "0";
            _dachbConverted = "0";
            // The handlers are attached last, after every Parameter and Status field has been
            // assigned, because both handlers dereference those fields.
            _drive.MonitorUpdated += UpdateMonitor;
            _drive.StatusUpdated += UpdateStatus;
        }

        /// <summary>
        /// Get-only and set once in the constructor. The view binds to these objects directly, so
        /// nothing here copies their values.
        /// </summary>
        public Parameter VSet { get; }
        public Parameter ISet { get; }
        public Parameter TSet { get; }
        public Parameter PSet { get; }
        public Parameter VAct { get; }
        public Parameter IAct { get; }
        public Parameter TAct { get; }
        public Parameter PAct { get; }
        public Parameter AInVol { get; }
        public Parameter PinFrq { get; }
        public Parameter PErr { get; }
        public Parameter Vdc { get; }
        public Parameter Theta { get; }
        public Parameter Dacha { get; }
        public Parameter Dachb { get; }
        public Parameter Ntc { get; }

        public bool IsOnline
        {
            get => _isOnline;
            set => Set(ref _isOnline, value);
        }

        public string DachaConverted
        {
            get => _dachaConverted;
            set => Set(ref _dachaConverted, value);
        }

        public string DachbConverted
        {
            get => _dachbConverted;
            set => Set(ref _dachbConverted, value);
        }

        public bool Sven
        {
            get => _sven;
            set
            {
                Set(ref _sven, value);
            }
        }

        public bool Svdry
        {
            get => _svdry;
            set => Set(ref _svdry, value);
        }

        public bool Msta
        {
            get => _msta;
            set => Set(ref _msta, value);
        }

        public bool Pwron
        {
            get => _pwron;
            set => Set(ref _pwron, value);
        }

        /// <summary>
        /// Scales each raw value by 10000/4096 and formats the integer result. For example, a Value
        /// of 2048 gives 2048*10000/4096 = 5000, shown as "5000", and 4096 gives "10000".
        /// </summary>
        private void UpdateMonitor()
        {
            DachaConverted = Convert.ToInt32(Dacha.Value * 10000 / 4096).ToString();
            DachbConverted = Convert.ToInt32(Dachb.Value * 10000 / 4096).ToString();
        }

        /// <summary>
        /// Each assignment goes through its property's Set. The online flag comes from the drive
        /// itself, and the other four come from the cached Status objects.
        /// </summary>
        private void UpdateStatus()
        {
            IsOnline = _drive.IsOnline;
            Pwron = _pwronStatus.Value;
            Sven = _svenStatus.Value;
            Svdry = _svdryStatus.Value;
            Msta = _mstaStatus.Value;
        }

    }
}
