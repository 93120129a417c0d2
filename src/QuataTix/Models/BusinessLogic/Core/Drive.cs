/*
 * Connects to a drive over a communicator, mirrors its parameters and statuses in a local database
 * cache, and pushes values back to it. Opening a connection triggers OnConnectionEstablished,
 * which downloads every parameter, decodes the status bits and raises the UI events. Two
 * synchronizers created in Start poll status and monitor values in the background. Every burst of
 * device traffic (sync, shutdown) suspends them first and resumes them afterwards. Oscilloscope
 * samples arrive one at a time and are grouped into packets of DataPacketSize before DataReceived
 * fires. Disconnect and Deactivate share FinalizeActions, which shuts the drive down in a fixed
 * order of commands before closing the port.
 */
using Autofac;
using QuataTix.Exceptions;
using QuataTix.Events;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace QuataTix.Models.BusinessLogic.Core
{
    public class Drive : IDrive, IStartable
    {
        private static readonly Logger Logger=LogManager.GetLogger("Drive");

        /// <summary>
        /// Created in the constructor and owned by this instance; all reads, writes and commands to
        /// the drive pass through it.
        /// </summary>
        private readonly ICommunicator _device;
        private readonly IDatabaseContext _db;
        /// <summary>
        /// Null until Start runs, so Start must precede SuspendMonitoring, ResumeMonitoring,
        /// Deactivate and any connection.
        /// </summary>
        private IStateSynchronizer _monitorSynchronizer;
        private IStateSynchronizer _statusSynchronizer;
        /// <summary>
        /// Next free slot in DataPacket. It is reset to zero when a transfer starts and after each
        /// full packet is delivered.
        /// </summary>
        private int _dataPacketCounter;
        private readonly IDialogManager _dialogManager;
        private DriveType _driveType;
        private Motor _motor;

        public event Action DataTransferStarted;
        public event Action DataTransferFinished;
        public event EventHandler<DataReceivedEventArgs> DataReceived;
        public event Action StatusUpdated;
        public event Action MonitorUpdated;
        public event Action ConnectionStatusChanged;
        public event Action Synchronized;
        public event Action OperationModeChanged;
        public event Action InstructionInterfaceChanged;
        public event Action DriveTypeChanged;
        public event Action MotorChanged;
        public event Action SerialNumberChanged;
        public event Action Deactivated;


        /// <summary>
        /// Parameters must be bound before OSCMOD is read below, because GetParameter looks it up
        /// in that list. Errors and Warnings are deferred LINQ queries, so each enumeration
        /// reflects the current Statuses rather than a snapshot.
        /// </summary>
        public Drive(IDatabaseContext db, IDialogManager dialogManager)
        {
            _device = new Communicator();
            _device.ConnectionEstablished += OnConnectionEstablished;
            _dialogManager = dialogManager;
            WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.PropertyChanged += OnLocalizationChanged;
            _db = db;
            Parameters = _db.Parameters.Local.ToBindingList();
            Statuses = _db.Statuses.Local.ToBindingList();
            Errors = Statuses.Where(s => s.GroupId == 5 || s.GroupId == 6);
            Warnings = Statuses.Where(s => s.GroupId == 7);
            // Device value plus one gives the enum value, e.g. OSCMOD 0 becomes mode 1.
            // UpdateState uses the same mapping when OSCMOD changes.
            OscilloscopeMode = (OscilloscopeMode)Convert.ToInt32(this.GetParameter("OSCMOD").Value + 1);
            DriveType = ConfigurationManager.GetCurrentDriveType(this, db);
            Motor = ConfigurationManager.GetCurrentMotorType(this, db);
        }
        
        public OscilloscopeMode OscilloscopeMode { get; set; }

        public bool IsOnline => _device.IsConnected;

        public string PortName => _device.PortName;

        public bool IsInitialized { get; set; }

        /// <summary>
        /// Only false is acted on: it clears the flag on the communicator and raises
        /// DataTransferFinished. Assigning true does nothing; transfers are started through the
        /// communicator's own event.
        /// </summary>
        public bool IsDataTransfer
        {
            get => _device.IsDataTransfer;
            set
            {
                if (value == false)
                {
                    _device.IsDataTransfer = false;
                    DataTransferFinished?.Invoke();
                }
            }
        }

        public IEnumerable<Parameter> Parameters { get; }

        public IEnumerable<Status> Statuses { get; }

        public IEnumerable<Status> Errors { get; }

        public IEnumerable<Status> Warnings { get; }

        public Motor Motor
        {
            get => _motor;
            private set
            {
                // An equal non-null value is ignored, so MotorChanged fires only on a real change.
                // Assigning null always stores it and raises the event.
                if (value != null && value.Equals(_motor)) return;
                _motor = value;
                MotorChanged?.Invoke();
            }
        }

        public DriveType DriveType
        {
            get => _driveType;
            private set
            {
                // Same rule as Motor: equal non-null values are skipped, and null always raises
                // DriveTypeChanged.
                if (value != null && value.Equals(_driveType)) return;
                _driveType = value;
                DriveTypeChanged?.Invoke();
            }
        }

        /// <summary>
        /// Buffer filled by OnDataReceived. A new array replaces it after each delivered packet, so
        /// a subscriber keeps the array it was given.
        /// </summary>
        public IncomingData[] DataPacket { get; private set; }

        /// <summary>
        /// Must be set before a transfer starts, since OnDataTransferStarted sizes the buffer from
        /// it and OnDataReceived compares the counter with it.
        /// </summary>
        public int DataPacketSize { get; set; }

        public void Disconnect()
        {
            // Runs while the port may still be open, so the drive is stopped and disabled before
            // local values are zeroed.
            FinalizeActions();
            foreach (var status in Statuses) status.Value = false;
            // Only parameters in the group whose English name is Monitor are zeroed; configuration
            // values stay as last read.
            foreach (var parameter in Parameters.Where(p => p.Group.NameEng == "Monitor")) parameter.Value = 0;
            IsDataTransfer = false;
            IsInitialized = false;
            StatusUpdated?.Invoke();
            MonitorUpdated?.Invoke();
            ConnectionStatusChanged?.Invoke();
        }

        /// <summary>
        /// Requires Start to have run, since both synchronizers are dereferenced. Listed
        /// subscribers are cleared before the shutdown commands. Deactivated is raised and then
        /// cleared, so it fires at most once per subscription.
        /// </summary>
        public void Deactivate()
        {
            _monitorSynchronizer.Stop();
            _statusSynchronizer.Stop();
            DataTransferStarted = null;
            DataTransferFinished = null;
            DataReceived = null;
            StatusUpdated = null;
            ConnectionStatusChanged = null;
            OperationModeChanged = null;
            InstructionInterfaceChanged = null;
            Deactivated?.Invoke();
            Deactivated = null;
            WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.PropertyChanged -= OnLocalizationChanged;
            FinalizeActions();
            Logger.Trace("Deactivated");
        }

        private void FinalizeActions()
        {
            // Serializes Disconnect and Deactivate, which can arrive from a timeout callback and
            // from the UI at the same time.
            lock (this)
            {
                if (_device == null) return;
                if (_device.IsConnected == false) return;
                // Polling is suspended so the synchronizers do not talk to the drive while it is
                // being shut down.
                SuspendMonitoring();
                _device.DataReceived -= OnDataReceived;
                _device.DataTransferStarted -= OnDataTransferStarted;
                // Unhooked before the commands below, so a timeout during shutdown does not
                // re-enter Disconnect through OnDeviceNotRespond.
                _device.ConnectionTimeoutExpired -= OnDeviceNotRespond;
                // All four flags are captured before any command is sent, because the commands can
                // change the values they read.
                bool startMode = this.GetStatus("MIES").Value;
                bool driveEnabled = this.GetParameter("ENMOD").Value.Equals(1m);
                bool syncDataTransfer = OscilloscopeMode.HasFlag(OscilloscopeMode.Sync) && _device.IsDataTransfer;
                bool asyncDataTransfer = OscilloscopeMode.HasFlag(OscilloscopeMode.Async) && _device.IsDataTransfer == false;

                // Order matters: stop a synchronous capture, stop motion, disable the drive, then
                // stop an asynchronous capture. Each of the first three steps is followed by a 50
                // ms pause before the next command.
                if (syncDataTransfer)
                {
                    _device.ExecuteCommandForcibly(Command.Stopmnt);
                    System.Threading.Thread.Sleep(50);
                    _device.IsDataTransfer = false;
                }
                if (startMode)
                {
                    _device.ExecuteCommandForcibly(Command.Stop);
                    System.Threading.Thread.Sleep(50);
                }
                if (driveEnabled)
                {
                    _device.ExecuteCommandForcibly(Command.Disable);
                    System.Threading.Thread.Sleep(50);
                }
                if (asyncDataTransfer) _device.ExecuteCommandForcibly(Command.Stopmnt);
                _device.CloseConnection();
                // Resumes polling after the port is closed; the synchronizers therefore run again
                // against an offline drive.
                ResumeMonitoring();
            }
        }

        /// <summary>
        /// Whole-list sync is supported only from the device; ToDevice throws, so callers pushing
        /// values must pass an explicit list to the other overload.
        /// </summary>
        public async Task SyncParameters(Direction direction)
        {
            if (direction == Direction.FromDevice)
            {
                await SyncParameters(Parameters, direction);
            }
            else
            {
                throw new NotSupportedException("Operation not supported");
            }
        }

        private void DownloadParameters(IEnumerable<Parameter> parameters)
        {
            foreach (var parameter in parameters) DownloadParameterValue(parameter);
        }

        private void InitStatus()
        {
            // Cross-joins parameters with statuses to find each parameter whose IndexSW is shared
            // by at least one status; Distinct keeps each such word once.
            var statusParameters = Parameters.SelectMany(p => Statuses.Select(sp => new { p, sp })).Where(a => a.sp.IndexSW == a.p.IndexSW).Select(s => s.p).Distinct();
            foreach (var statusParameter in statusParameters)
            {
                var valueBits = statusParameter.GetValueBits();
                // Each status takes the bit at its BitNumber, e.g. a status with BitNumber 3 takes
                // valueBits[3] of its word.
                foreach (var status in Statuses.Where(sp => sp.IndexSW == statusParameter.IndexSW)) status.Value = valueBits[status.BitNumber];
            }
        }

        private void SyncParametersFromDevice(IEnumerable<Parameter> parameters)
        {
            Logger.Trace($"Start synchronization for {parameters.Count()} parameters");
            // Statuses are decoded only after every value is downloaded, since they read the
            // freshly stored words.
            DownloadParameters(parameters);
            InitStatus();
            if (DriveType.IsUnknown()) DriveType = ConfigurationManager.GetCurrentDriveType(this, _db);
            if (Motor.IsUnknown()) Motor = ConfigurationManager.GetCurrentMotorType(this, _db);
            // Set before Synchronized fires. From now on, OPMOD and INST changes in UpdateState
            // raise their events while online.
            IsInitialized = true;
            Logger.Trace($"{parameters.Count()} parameters were synchronized");
            Synchronized?.Invoke();
        }

        private DriveConfiguration ExtractConfiguration(IEnumerable<Parameter> parameters)
        {
            // First throws if the list has no DT or MT entry, or if the local tables hold no
            // matching drive type or motor. Nothing catches that here.
            var driveTypeValueFromFile = parameters.First(p => p.Abbreviation == "DT").Value;
            var motorTypeValueFromFile = parameters.First(p => p.Abbreviation == "MT").Value;
            return new DriveConfiguration(_db.DriveTypes.Local.First(t => t.DT == driveTypeValueFromFile),
                _db.Motors.Local.First(t => t.MT == motorTypeValueFromFile));
        }

        private bool IsDriveConfigurationMatchesWithCurrent(DriveConfiguration config)
        {
            return (config.DriveType.DT == DriveType.DT && config.Motor.MT == Motor.MT);
        }

        private (int overall, int successful) SetNotReadOnlyParameterValues(IEnumerable<Parameter> parameters)
        {
            Logger.Trace("Setting values of all provided not readonly parameters");
            // Read-only entries are excluded from both the total and the upload, so the reported
            // counts cover writable parameters only.
            var notReadOnlyParameters = parameters.Where(p => p.ReadOnly == false);
            var overall = notReadOnlyParameters.Count();
            var successful = this.SetParameterValues(notReadOnlyParameters);
            return (overall, successful);
        }

        private async Task SetConfigurationIfNotMatch(DriveConfiguration config)
        {
            // With CheckParametersFile on (its default is true), a mismatch aborts the load. The
            // second branch is therefore reached only when that setting is off.
            if (ApplicationSettings.GetSettingByKey("CheckParametersFile", true) && !IsDriveConfigurationMatchesWithCurrent(config))
            {
                // Drive configuration from provided parameters does not match the current configuration
                throw new ConfigurationSafetyException();
            }
            if (!IsDriveConfigurationMatchesWithCurrent(config))
            {
                Logger.Trace("Configuration does not match the current configuration: " + DriveType.GetInvariantName() + " - " + Motor.GetInvariantName());
                Logger.Debug("Setting configuration based on the configuration from provided parameters");
                // Reconfigures the drive to the file's drive type and motor before any values are
                // written, so they land on a matching configuration.
                await ConfigurationManager.SetConfiguration(this, _dialogManager, _db, config, true);
            }
        }

        private async Task SyncParametersToDeviceWhenOnline(IEnumerable<Parameter> parameters)
        {
            try
            {
                // Only ConfigurationSafetyException is handled; other exceptions from extraction
                // or reconfiguration propagate to the caller.
                await SetConfigurationIfNotMatch(ExtractConfiguration(parameters));
            }
            catch (ConfigurationSafetyException)
            {
                MessageBox.ShowError(WPFLocalizeExtension.Extensions.LocExtension.GetLocalizedValue<string>("Box_Error_ReadParametersFromFileDTMT"));
                Logger.Warn("Configuration from provided parameters does not match the current configuration: " +
                            DriveType.GetInvariantName() + " - " + Motor.GetInvariantName() + ". Operation was canceled");
                // Returns before any parameter is written, so a rejected configuration leaves the
                // drive untouched.
                return;

            }
            var (overall, successful) = SetNotReadOnlyParameterValues(parameters);
            // Shows how many writable parameters the device accepted out of how many were tried.
            MessageBox.Show(string.Format(WPFLocalizeExtension.Extensions.LocExtension.GetLocalizedValue<string>("Box_ReadParametersFromFileResult"), successful, overall), WPFLocalizeExtension.Extensions.LocExtension.GetLocalizedValue<string>("Box_ReadParametersFromFileResultTitle"));
            // The same message is logged in the en-US form, with successful and overall as format
            // arguments.
            Logger.Debug(WPFLocalizeExtension.Extensions.LocExtension.GetLocalizedValue<string>("Box_ReadParametersFromFileResult", System.Globalization.CultureInfo.GetCultureInfo("en-US"), null), successful, overall);
        }

        private void SyncParametersToDeviceWhenOffline(IEnumerable<Parameter> parameters)
        {
            Logger.Trace($"Setting values for {parameters.Count()} parameters (Offline)");
            foreach (var parameter in parameters)
            {
                // Entries are matched by IndexBS; entries with no local counterpart are skipped
                // silently.
                var found = Parameters.FirstOrDefault(p => p.IndexBS == parameter.IndexBS);
                if (found != null)
                {
                    found.Value = parameter.Value;
                    found.MinValue = parameter.MinValue;
                    found.MaxValue = parameter.MaxValue;
                    // While offline, the upload only logs the change and applies UpdateState
                    // locally; nothing is sent.
                    UploadParameterValue(found);
                }
            }
        }

        public async Task SyncParameters(IEnumerable<Parameter> parameters, Direction direction)
        {
            if (direction == Direction.FromDevice)
            {
                // Runs synchronously despite the async signature; the returned task is already
                // complete.
                SyncParametersFromDevice(parameters);
            }
            else
            {
                // IsOnline is checked once, so a connection lost mid-load is handled by the online
                // path.
                if (IsOnline) // device is online
                {
                    await SyncParametersToDeviceWhenOnline(parameters);
                }
                else // device is offline
                {
                    SyncParametersToDeviceWhenOffline(parameters);
                }
            }
        }

        public void SetDefaultOperationMode()
        {
            var instruction = this.GetParameter("INST").Value;
            // INST 2 selects Position and INST 3 selects Speed; any other instruction leaves OPMOD
            // unchanged.
            switch (instruction)
            {
                case 2:
                    Logger.Trace("Setting Default operation mode for current instruction");
                    this.SetParameterValue("OPMOD", (int)OperationMode.Position);
                    break;
                case 3:
                    Logger.Trace("Setting Default operation mode for current instruction");
                    this.SetParameterValue("OPMOD", (int)OperationMode.Speed);
                    break;
            }
        }

        public bool SyncParameter(Parameter parameter, Direction direction)
        {
            switch (direction)
            {
                case Direction.ToDevice:
                    return UploadParameterValue(parameter);
                case Direction.FromDevice:
                    return DownloadParameterValue(parameter);
                // Any direction other than the two handled returns false without touching the
                // parameter.
                default: return false;
            }
        }

        private bool UploadParameterValue(Parameter parameter)
        {
            try
            {
                // Offline changes are accepted locally and reported as success, so the local state
                // can diverge from a drive connected later.
                if (!IsOnline)
                {
                    Logger.Info($"Value of parameter {parameter.IndexBS} - {parameter.Description.InvariantName} ({parameter.Abbreviation} - 0x{parameter.IndexSW:X2}) " +
                                $"was changed to {parameter.Value.ToInvariantString()} {parameter.Unit.InvariantName} (Offline)");
                    UpdateState(parameter);
                    return true;
                }
                if (_device.SetParameterValue(parameter.IndexSW, parameter.GetBinaryValue()))
                {
                    Logger.Info($"Value of parameter {parameter.IndexBS} - {parameter.Description.InvariantName} ({parameter.Abbreviation} - 0x{parameter.IndexSW:X2}) " +
                                $"was changed to {parameter.Value.ToInvariantString()} {parameter.Unit.InvariantName}");
                    UpdateState(parameter);
                    return true;
                }
                // After a rejected write the value is re-read from the drive, so the local copy
                // returns to what the device actually holds.
                DownloadParameterValue(parameter);
                MessageBox.ShowError(string.Format(WPFLocalizeExtension.Extensions.LocExtension.GetLocalizedValue<string>("Box_Error_SetParameterValueFail"), parameter.IndexBS + " - " + parameter.Description.Name + " (" + parameter.Abbreviation + ")"));
                Logger.Warn($"Could not change the value of parameter {parameter.IndexBS} - {parameter.Description.InvariantName} ({parameter.Abbreviation} - 0x{parameter.IndexSW:X2})");
                return false;
            }
            catch
            {
                // Any exception, including one thrown while logging or showing the error, is
                // swallowed and reported as false.
                return false;
            }
        }

        private void UpdateState(Parameter parameter)
        {
            // Marks the database entry as modified when the parameter asks for it, before any
            // derived state is refreshed.
            CheckModified(parameter); // update parameter modified state in local database
            switch (parameter.Abbreviation)
            {
                case "DT":
                    // The type is re-derived through ConfigurationManager from current parameter
                    // values rather than from this parameter alone.
                    DriveType = ConfigurationManager.GetCurrentDriveType(this, _db); // update status bar
                    break;
                case "MT":
                    Motor = ConfigurationManager.GetCurrentMotorType(this, _db);
                    break;
                case "SNL": // update status bar
                case "SNH":
                    SerialNumberChanged?.Invoke();
                    break;
                case "OSCMOD":
                    OscilloscopeMode = (OscilloscopeMode)Convert.ToInt32(parameter.Value + 1);
                    break;
                case "OPMOD":
                    // During the initial download (online, not yet initialized) the event is held
                    // back. OnConnectionEstablished raises it once after the sync.
                    if (IsInitialized || !IsOnline)
                    {
                        switch (parameter.Value)
                        {
                            case 1:
                                Logger.Debug("Actual oparation mode: Current");
                                break;
                            case 2:
                                Logger.Debug("Actual oparation mode: Speed");
                                break;
                            case 3:
                                Logger.Debug("Actual oparation mode: Position");
                                break;
                        }
                        OperationModeChanged?.Invoke();
                    }
                    break;
                case "INST":
                    if (IsInitialized || !IsOnline)
                    {
                        InstructionInterfaceChanged?.Invoke();
                    }
                    break;
                case "DINLEV":
                    // Bit i of DINLEV drives the inversion of the i-th invertible status in
                    // Statuses order, e.g. bit 0 maps to the first such status. Only differing
                    // flags are written.
                    var statuses = Statuses.Where(sp => sp.Group.CanInverse).ToList();
                    var valueBits = parameter.GetValueBits();
                    for (int i = 0; i < statuses.Count; i++) // if there's a difference - update corresponding inversion status
                    {
                        if (statuses[i].Inversion != valueBits[i]) statuses[i].Inversion = valueBits[i];
                    }
                    break;
            }
        }

        private bool DownloadParameterValue(Parameter parameter)
        {
            // While a data transfer is running, nothing is read or updated and false is returned.
            if (_device.IsDataTransfer) return false;
            if (IsOnline)
            {
                try
                {
                    // Offline, this read is skipped but UpdateState still runs, so derived state
                    // is recomputed from the cached value and the method returns true.
                    parameter.SetValueBinary(_device.GetParameterValue(parameter.IndexSW));
                }
                catch (Exception e)
                {
                    Logger.Warn($"Could not read the value of parameter {parameter.IndexBS} ({parameter.Abbreviation} - 0x{parameter.IndexSW:X2}): {e.Message}");
                    // A failed read returns before UpdateState, so derived state keeps its
                    // previous value.
                    return false;
                }
            }

            UpdateState(parameter);
            return true;
        }

        public CommandExecutionState ExecuteCommand(Command command, params byte[] para)
        {
            var commandName = command.ToString("G");
            // Offline commands are reported as executed without being sent anywhere.
            if (!IsOnline)
            {
                Logger.Info($"Command has been executed: {commandName} (Offline)");
                return CommandExecutionState.HasBeenExecuted;
            }
            CommandExecutionState result;
            try
            {
                Logger.Trace("Attempt to execute a command:  " + commandName);
                result = _device.ExecuteCommand(command, para);
            }
            catch (Exception e)
            {
                Logger.Warn("Command execution error: " + commandName + " (" + e.Message + ")");
                // Communicator exceptions are turned into Invalid rather than propagated.
                return CommandExecutionState.Invalid;
            }
            switch (result)
            {
                case CommandExecutionState.HasBeenExecuted:
                    Logger.Info("Command has been executed: " + commandName);
                    break;
                case CommandExecutionState.IsExecuting:
                    Logger.Info("Command is executing: " + commandName);
                    break;
                case CommandExecutionState.CannotBeExecuted:
                    // Only CannotBeExecuted shows the user an error; any other state is returned
                    // unlogged.
                    Logger.Warn("Command can't be executed: " + commandName);
                    MessageBox.ShowError(WPFLocalizeExtension.Extensions.LocExtension.GetLocalizedValue<string>("Box_Error_CommandCanNotBeExecuted") + ": " + commandName);
                    break;
            }
            return result;
        }

        public void CheckModified(Parameter p)
        {
            if (p.NeedToUpdate) _db.SetModifiedStateForParameterEntry(p);
        }

        private async void OnConnectionEstablished()
        {
            // Polling stays suspended for the whole initialization, so the synchronizers do not
            // compete with the full download.
            SuspendMonitoring();
            if (ApplicationSettings.GetSettingByKey("AutoInitializeFactoryNewEEPROM", false))
            {
                DownloadVersionParameters();
                // The three version parameters are read first. If all are zero, the drive is
                // reinitialized before the full sync.
                if (IsEmptyEEPROM()) await InitEmptyEEPROM();
            }
            // Handlers are attached before the full sync, so a timeout during it already leads to
            // Disconnect.
            _device.DataReceived += OnDataReceived;
            _device.DataTransferStarted += OnDataTransferStarted;
            _device.ConnectionTimeoutExpired += OnDeviceNotRespond;
            await SyncParameters(Direction.FromDevice);
            ConnectionStatusChanged?.Invoke();
            StatusUpdated?.Invoke();
            InstructionInterfaceChanged?.Invoke();
            OperationModeChanged?.Invoke();
            // Runs after all raw values are downloaded, because calculated parameters depend on
            // them.
            ConfigurationManager.CalculateParameters(this, _db, ConfigurationManager.LimitedUpdateCalculatedParameters);
            ResumeMonitoring();
        }

        /// <summary>
        /// The caller waits for this, so the sync that follows starts only after the one-second
        /// delay after Reset.
        /// </summary>
        private async Task InitEmptyEEPROM()
        {
            Logger.Warn("Factory New EEPROM detected");
            Logger.Info("Start initialization of EEPROM");
            // The result of each command is ignored, so Reset and the delay run even if saving
            // defaults failed.
            ExecuteCommand(Command.Savedft, 1, 0, 0);
            ExecuteCommand(Command.Reset);
            await Task.Delay(1000);
            Logger.Info("EEPROM initialization successful");
        }

        private void DownloadVersionParameters()
        {
            // Each read goes through SyncParameter, which applies UpdateState when the value is
            // read.
            SyncParameter(Parameters.FirstOrDefault(p => p.Abbreviation=="HVER"), Direction.FromDevice);
            SyncParameter(Parameters.FirstOrDefault(p => p.Abbreviation == "FVER"), Direction.FromDevice);
            SyncParameter(Parameters.FirstOrDefault(p => p.Abbreviation == "SVER"), Direction.FromDevice);
        }
        
        private bool IsEmptyEEPROM()
        {
            // All returns true for an empty sequence, so a parameter list without any of these
            // three entries also counts as empty.
            return Parameters.Where(p => p.Abbreviation == "HVER" || p.Abbreviation == "FVER" || p.Abbreviation == "SVER")
                .All(p => p.Value == 0);
        }

        public void SuspendMonitoring()
        {
            // Both synchronizers must exist, so this cannot run before Start.
            _statusSynchronizer.Suspend();
            _monitorSynchronizer.Suspend();
        }

        public void ResumeMonitoring()
        {
            _statusSynchronizer.Resume();
            _monitorSynchronizer.Resume();
        }

        private void OnDataTransferStarted()
        {
            DataTransferStarted?.Invoke();
            // Each transfer gets a fresh buffer sized from DataPacketSize at the moment the
            // transfer starts.
            DataPacket = new IncomingData[DataPacketSize];
            _dataPacketCounter = 0;
        }

        private void OnDataReceived(IncomingData data)
        {
            DataPacket[_dataPacketCounter] = data;
            _dataPacketCounter++;
            // Fires once the buffer is full, e.g. with size 3 the third sample raises DataReceived
            // and the next sample starts a new array.
            if (_dataPacketCounter != DataPacketSize) return;
            DataReceived?.Invoke(this, new DataReceivedEventArgs(DataPacket));
            DataPacket = new IncomingData[DataPacketSize];
            _dataPacketCounter = 0;
        }

        private void OnDeviceNotRespond()
        {
            // A connection timeout is treated as a disconnect, running the full shutdown and reset
            // of local values.
            Disconnect();
        }

        private void OnLocalizationChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Unknown types are re-queried on a language change, so the change raises MotorChanged
            // or DriveTypeChanged and the displayed names refresh.
            if (Motor.IsUnknown()) Motor = ConfigurationManager.GetCurrentMotorType(this, _db);
            if (DriveType.IsUnknown()) DriveType = ConfigurationManager.GetCurrentDriveType(this, _db);
        }

        public void Start()
        {
            // The IStartable hook: creates both synchronizers, forwards their Synchronized events
            // as StatusUpdated and MonitorUpdated, then starts them.
            _statusSynchronizer = new StatusSynchronizer(this);
            _monitorSynchronizer = new MonitorSynchronizer(this);
            _statusSynchronizer.Synchronized += () => StatusUpdated?.Invoke();
            _monitorSynchronizer.Synchronized += () => MonitorUpdated?.Invoke();
            _statusSynchronizer.Start();
            _monitorSynchronizer.Start();
        }

        public Task Connect(SerialPortSettings port)
        {
            // Mutates the caller's settings object. The returned task completes when
            // OpenConnection returns; the parameter sync then runs in OnConnectionEstablished.
            port.SilenceTimeout = 4000;
            return Task.Run(() => _device.OpenConnection(port));
        }
    }
}
