/*
 * Abstract base for oscilloscope screens, holding the state their views bind to: read-only and
 * started flags, the X-axis change text, and the signal collections. Derived types supply
 * XAxisRange and ActualizeOscilloscope. This base calls ActualizeOscilloscope each time the screen
 * is activated and from OnDriveUpdated.
 */
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.POCO;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using Caliburn.Micro;
using Abt.Controls.SciChart;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Workspace
{
    public abstract class OscilloscopeBaseViewModel : LocalizedScreen
    {
        private bool _isReadonlyMode;

        /// <summary>
        /// Never assigned in this class; derived types set and use it.
        /// </summary>
        protected IDrive _drive;

        /// <summary>
        /// Backing field for derived implementations of the abstract XAxisRange.
        /// </summary>
        protected DoubleRange _xaxisRange;
        private string _deltaX;
        private bool _isStarted;
        private ObservableCollection<OscilloscopeSignal> _oscilloscopeSignals;

        public abstract DoubleRange XAxisRange { get; set; }
        public abstract void ActualizeOscilloscope();

        #region Public Properties

        /// <summary>
        /// Флаг, определяющий что на данный момент осцилографа подключен и блокирует изменения данных.
        /// </summary>
        public bool IsReadonlyMode
        {
            get
            {
                return _isReadonlyMode;
            }

            set
            {
                Set(ref _isReadonlyMode, value);
            }
        }

        /// <summary>
        /// Изменение по оси Х перевести в локальном представлении
        /// </summary>
        public string DeltaX
        {
            get
            {
                // The stored raw text is placed into a localized template on every read, so a
                // language change shows up on the next read.
                return string.Format(LocExtension.GetLocalizedValue<string>("Oscilloscope_DeltaX", (IValueConverter)null, null), _deltaX);
            }
            set
            {
                Set(ref _deltaX, value);
            }
        }

        public bool IsStarted
        {
            get
            {
                return _isStarted;
            }
            set
            {
                Set(ref _isStarted, value);
            }
        }

        public ObservableCollection<OscilloscopeSignal> OscilloscopeSignals
        {
            get
            {
                return _oscilloscopeSignals;
            }
            set
            {
                Set(ref _oscilloscopeSignals, value);
            }
        }

        /// <summary>
        /// A plain auto-property that raises no change notification when replaced.
        /// </summary>
        public ObservableCollection<OscilloscopeSignal> SelectedSignals { get; set; }

        #endregion

        /// <summary>
        /// A parameterless refresh that derived types can attach to drive events.
        /// </summary>
        protected void OnDriveUpdated()
        {
            ActualizeOscilloscope();
        }

        /// <summary>
        /// Waits for the base activation to finish, then refreshes so every activation shows
        /// current drive data.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);

            ActualizeOscilloscope();
        }
    }
}
