/*
 * Lets the user pick serial-port parameters, tests them, and returns the chosen settings as the
 * dialog result. The constructor fills the option lists from SerialPortSettings, preselects its
 * Default values, and preselects the first port found. The bound Selected properties then hold the
 * user's edits. Open copies them into a SerialPortSettings and passes a SerialPort built from them
 * to Connector.TestPort. On success it closes with the settings and the reported protocol; on a
 * missing port or an Unknown protocol it shows an error and closes through Cancel with a null
 * result.
 */
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.DTO;
using System.Collections.Generic;
using System.IO.Ports;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Dialogs
{
    /// <summary>
    /// The dialog result is a SerialPortSettings on success and null when cancelled or when the
    /// port test fails.
    /// </summary>
    public sealed class SerialPortSettingsViewModel : DialogViewModel<SerialPortSettings>
    {
        #region Fields

        private string _selectedComPort;

        private IReadOnlyList<SerialPortSettings> _baudRates;
        private int _selectedBaudRate;

        private IReadOnlyList<SerialPortSettings> _parities;
        private Parity _selectedParity;

        private IReadOnlyList<SerialPortSettings> _stopBitsList;
        private StopBits _selectedStopBits;

        private IReadOnlyList<SerialPortSettings> _handshakeList;

        private Handshake _selectedHandshake;

        private int _selectedDataBits;

        private int _selectedTimeout;

        private int _selectedRepeatTimes;

        #endregion

        #region .ctor

        public SerialPortSettingsViewModel()
        {
            DisplayName = "PortDialog_Title".GetLocalizedValue<string>();

            // ComPorts is read once here and has no setter, so ports attached while the dialog is
            // open don't appear until a new instance is made.
            ComPorts = SerialPortSettings.GetComPorts();
            BaudRates = SerialPortSettings.GetBaudRates();
            Parities = SerialPortSettings.GetParities();
            StopBitsList = SerialPortSettings.GetStopBits();
            HandshakeList = SerialPortSettings.GetHandshakes();

            // Each selection starts at the shared Default values, so an untouched dialog yields
            // the Default configuration on the chosen port.
            SelectedBaudRate = SerialPortSettings.Default.BaudRate;
            SelectedParity = SerialPortSettings.Default.Parity;
            SelectedDataBits = SerialPortSettings.Default.DataBits;
            SelectedStopBits = SerialPortSettings.Default.StopBits;
            SelectedTimeout = SerialPortSettings.Default.Timeout;
            SelectedRepeatTimes = SerialPortSettings.Default.RepeatRequestTimes;
            SelectedHandshake = SerialPortSettings.Default.Handshake;

            // With no ports found SelectedComPort stays null, which Open treats as an error.
            if (ComPorts.Count != 0)
            {
                SelectedComPort = ComPorts[0];
            }
        }

        #endregion

        #region Props

        public IReadOnlyList<string> ComPorts { get; }

        public string SelectedComPort
        {
            get => _selectedComPort;
            set => Set(ref _selectedComPort, value);
        }

        public IReadOnlyList<SerialPortSettings> BaudRates
        {
            get => _baudRates;
            set => Set(ref _baudRates, value);
        }

        public int SelectedBaudRate
        {
            get => _selectedBaudRate;
            set => Set(ref _selectedBaudRate, value);
        }

        public IReadOnlyList<SerialPortSettings> Parities
        {
            get => _parities;
            set => Set(ref _parities, value);
        }

        public Parity SelectedParity
        {
            get => _selectedParity;
            set => Set(ref _selectedParity, value);
        }

        public IReadOnlyList<SerialPortSettings> StopBitsList
        {
            get => _stopBitsList;
            set => Set(ref _stopBitsList, value);
        }

        public StopBits SelectedStopBits
        {
            get => _selectedStopBits;
            set => Set(ref _selectedStopBits, value);
        }

        public IReadOnlyList<SerialPortSettings> HandshakeList
        {
            get => _handshakeList;
            set => Set(ref _handshakeList, value);
        }

        public Handshake SelectedHandshake
        {
            get => _selectedHandshake;
            set => Set(ref _selectedHandshake, value);
        }

        public int SelectedDataBits
        {
            get => _selectedDataBits;
            set => Set(ref _selectedDataBits, value);
        }

        public int SelectedTimeout
        {
            get => _selectedTimeout;
            set => Set(ref _selectedTimeout, value);
        }

        public int SelectedRepeatTimes
        {
            get => _selectedRepeatTimes;
            set => Set(ref _selectedRepeatTimes, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every failing path ends in Cancel, so the caller receives null rather than a partial
        /// result.
        /// </summary>
        public void Open()
        {
            // Checked first so a SerialPort is never built here with an empty PortName.
            if (string.IsNullOrEmpty(SelectedComPort))
            {
                MessageBox.ShowError("Box_Error_ComPortUnableToConnect".GetLocalizedValue<string>());
                Cancel();
                return;
            }

            var settings = new SerialPortSettings
            {
                DeviceId = SelectedComPort,
                BaudRate = SelectedBaudRate,
                Parity = SelectedParity,
                StopBits = SelectedStopBits,
                DataBits = SelectedDataBits,
                Timeout = SelectedTimeout,
                Handshake = SelectedHandshake,
                RepeatRequestTimes = SelectedRepeatTimes,
            };

            // Timeout and RepeatRequestTimes are not applied to the test port and travel only in
            // the returned settings. ReadBufferSize always comes from Default, as the dialog
            // offers no choice for it.
            var port = new SerialPort
            {
                BaudRate = settings.BaudRate,
                PortName = settings.DeviceId,
                Parity = settings.Parity,
                DataBits = settings.DataBits,
                StopBits = settings.StopBits,
                Handshake = settings.Handshake,
                ReadBufferSize = SerialPortSettings.Default.ReadBufferSize
            };

            var protocol = Connector.TestPort(port);

            // Unknown is the failure signal; any other value is stored in the settings so the
            // caller learns which protocol TestPort reported.
            if (protocol != Protocol.Unknown)
            {
                settings.Protocol = protocol;
                Close(settings);
            }
            else
            {
                MessageBox.ShowError("Box_Error_ComPortUnableToConnect".GetLocalizedValue<string>());
                Cancel();
            }
        }

        /// <summary>
        /// Closes with null, the result that callers read as cancellation or failure.
        /// </summary>
        public void Cancel()
        {
            Close(null);
        }

        #endregion
    }
}
