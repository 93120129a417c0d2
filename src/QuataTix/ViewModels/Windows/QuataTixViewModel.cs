/*
 * Main window view model: it shows one workspace page at a time (status, parameters, block
 * diagram, oscilloscopes, tests and so on) and mirrors the connected drive in the status bar,
 * title and the servo, oscilloscope and generator toggles. Events raised by IDrive become property
 * updates here, and user commands go back to the drive as parameter writes (OPMOD, INST, MTMOD,
 * ENMOD) or drive calls. Several inputs share state: IsOnline, IsDataTransferringProcess,
 * ServoEnable, SoftwareServoEnable and a one-shot lock timer together decide
 * FunctionalGeneratorActive. An oscillogram loaded from file replaces the live oscilloscope page
 * until CloseOscillogram returns to it. When the view is ready it can auto-connect, and the
 * connection runs between a progress dialog and a result dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using QuataTix.Help;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Helpers;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Dialogs;
using QuataTix.ViewModels.Workspace;
using QuataTix.Views.Workspace;
using Caliburn.Micro;
using ClosedXML.Excel;
using Microsoft.Win32;
using MahApps.Metro.Controls.Dialogs;
using NLog;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

using IDrive = QuataTix.Models.BusinessLogic.Core.IDrive;
using Point = System.Windows.Point;
using MessageBox = QuataTix.Infrastructure.MessageBox;

namespace QuataTix.ViewModels.Windows
{
    /// <summary>
    /// Conductor&lt;object&gt; keeps a single ActiveItem, so each Open* method replaces the page
    /// shown in the workspace.
    /// </summary>
    public sealed class QuataTixViewModel : Conductor<object>, IOscillogramActivator
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger("QuataTix");

        private readonly IWindowManager _windowManager;
        private readonly IDatabaseContext _db;
        private readonly IDrive _drive;
        /// <summary>
        /// Local copy of the drive's OPMOD value, kept in step by OnOperationModeChanged and by the
        /// Is*Mode setters.
        /// </summary>
        private OperationMode _operationMode;
        private List<InstructionType> _instructionTypes;
        private readonly IDialogManager _dialogManager;
        /// <summary>
        /// Lazy pages are resolved from IoC only when first opened; the other pages are created in
        /// the constructor.
        /// </summary>
        private readonly Lazy<BlockDiagramViewModel> _blockDiagramViewModel; 
        private readonly FilterCalculatorViewModel _filterCalculatorViewModel;
        private readonly FunctionalGeneratorSettingsViewModel _functionalGeneratorSettingsViewModel;
        private readonly Lazy<ParameterViewModel> _parameterViewModel;
        private readonly StatusViewModel _statusViewModel;
        private readonly SyncOscilloscopeViewModel _syncOscilloscopeViewModel;
        private readonly AsyncOscilloscopeViewModel _asyncOscilloscopeViewModel;
        private readonly Lazy<LogViewModel> _logViewModel;
        private readonly Lazy<TestsViewModel> _testsViewModel;
        /// <summary>
        /// Reader for an oscillogram loaded from file. While it is set, the Open*Oscilloscope
        /// methods show it instead of the live page; null means the live pages are used.
        /// </summary>
        private IOscilloscope _oscillogramReaderViewModel;
        private IEnumerable<Status> _warnings;
        private IEnumerable<Status> _errors;
        private string _currentDriveType;
        private string _currentMotorType;
        private System.Windows.Media.Brush _statusbarColor;
        private bool _isOnline;
        private string _portName;
        /// <summary>
        /// Starts true so the software enable toggle can be used; SoftwareServoEnableChange clears
        /// it for 750 ms after each disable.
        /// </summary>
        private bool _softwareServoEnableActive = true;
        private bool _softwareServoEnable;
        private bool _servoEnable;
        private string _displayName = "QuataTix";
        private bool _functionalGeneratorStarted;
        private bool _oscilloscopeSwitcherChecked;
        private bool _oscilloscopeSwitcherEnabled;
        private Visibility _oscilloscopeSwitcherVisibility;
        private Visibility _oscillogramViewerVisibility = Visibility.Collapsed;
        /// <summary>
        /// Nullable on purpose: OnConnectionStatusChanged sets it to null, and null differs from
        /// any bool, so the next CheckCurrentInstruction re-applies the instruction.
        /// </summary>
        private bool? _isControlMode;
        /// <summary>
        /// True means no start/stop lock is in effect; DisableStartStopOscilloscope clears it for a
        /// set time.
        /// </summary>
        private bool _oscilloscopeDisableTimeExpired = true;
        private bool _functionalGeneratorDisableTimeExpired = true;
        private InstructionType _currentInstruction;
        private bool _isDataTransferringProcess;
        /// <summary>
        /// Controls whether the Warnings and Errors setters log a change. ClearErrorsAndWarnings
        /// clears it, and UpdateStatusbar sets it again after assigning new lists.
        /// </summary>
        private bool _logNextErrorsWarnings = true;
        private bool _isConnecting;
        private string _converterSerialNumber;

        public PropertyChangedBase DriveMonitor { get; set; }

        public QuataTixViewModel(
            IDatabaseContext db, 
            IWindowManager windowManager, 
            IDialogManager dialogManager,
            IDrive drive)
        {
            _windowManager = windowManager;
            _dialogManager = dialogManager;
            _db = db;
            _drive = drive;

            // Lazy factories only capture IoC.Get, so building this view model does not build
            // those pages.
            _blockDiagramViewModel = new Lazy<BlockDiagramViewModel>(() => IoC.Get<BlockDiagramViewModel>());
            _filterCalculatorViewModel = IoC.Get<FilterCalculatorViewModel>();
            _functionalGeneratorSettingsViewModel = IoC.Get<FunctionalGeneratorSettingsViewModel>();
            _parameterViewModel = new Lazy<ParameterViewModel>(() => IoC.Get<ParameterViewModel>());
            _testsViewModel = new Lazy<TestsViewModel>(() => IoC.Get<TestsViewModel>());
            _statusViewModel = IoC.Get<StatusViewModel>();
            _logViewModel = new Lazy<LogViewModel>(() => IoC.Get<LogViewModel>());
            _syncOscilloscopeViewModel = IoC.Get<SyncOscilloscopeViewModel>();
            _asyncOscilloscopeViewModel = IoC.Get<AsyncOscilloscopeViewModel>();
            DriveMonitor = IoC.Get<DriveMonitorViewModel>();

            // Empty lists are set before any drive event can arrive, so Errors.Any() and
            // Warnings.Any() never see null. This first assignment is not logged because the old
            // value is still null.
            Warnings = new List<Status>();
            Errors = new List<Status>();

            CurrentDriveType = _drive.DriveType.Type;
            CurrentMotorType = _drive.Motor.Type;

            // Snapshot of the instruction types already present in the Local collection;
            // CurrentInstruction is later matched against this list by Id.
            InstructionTypes = _db.InstructionTypes.Local.ToList();
            StatusbarColor = (System.Windows.Media.Brush) Application.Current.FindResource("StatusBarGrayColor");

            ActiveItem = _statusViewModel;

            // The stored OPMOD value is cast through int into the enum. A code that matches no
            // named mode still gets stored, and OperationModeValue then gives 0 for it.
            OperationMode = (OperationMode) (int)_drive.GetParameter("OPMOD").Value;

            // The start-up instruction comes from the INST parameter in the database context, not
            // from the drive. First throws if there is no INST parameter; if no type matches, the
            // result is null and IsControlMode falls back to false.
            _currentInstruction = _db.InstructionTypes.Local
                .FirstOrDefault(i => i.Value == _db.Parameters.First(p => p.Abbreviation == "INST").Value);

            IsControlMode = CurrentInstruction?.IsControlMode ?? false;

            // Keeps the oscilloscope switcher and the oscillogram viewer in step with whichever
            // page becomes active.
            ActivationProcessed += OnActivationProcessed;

            _drive.ConnectionStatusChanged += OnConnectionStatusChanged;
            _drive.StatusUpdated += OnDriveStatusUpdated;
            _drive.InstructionInterfaceChanged += OnInstructionInterfaceChanged;
            _drive.OperationModeChanged += OnOperationModeChanged;
            _drive.DriveTypeChanged += OnDriveTypeChanged;
            _drive.MotorChanged += OnMotorTypeChanged;
            _drive.DataTransferStarted += OnDataTransferStarted;
            _drive.DataTransferFinished += OnDataTransferEnded;
            _drive.SerialNumberChanged += OnSerialNumberChanged;

            // Any culture change, including one made by ChangeLanguage, resets the shown errors
            // and warnings.
            LocalizeDictionary.Instance.PropertyChanged += (s, e) =>
            {
                ClearErrorsAndWarnings();
            };
        }

        #region Interface
        public bool FunctionalGeneratorActive
        {
            // All five conditions must hold. For example, after StartOscilloscope the generator
            // stays unavailable for 1500 ms even when the drive is online and both enables are on.
            // Each input's setter raises this property's change itself.
            get { return IsOnline && !IsDataTransferringProcess && ServoEnable && SoftwareServoEnable && FunctionalGeneratorDisableTimeExpired; }
        }

        public bool FunctionalGeneratorDisableTimeExpired
        {
            get { return _functionalGeneratorDisableTimeExpired; }
            set
            {
                Set(ref _functionalGeneratorDisableTimeExpired, value);
                NotifyOfPropertyChange(() => FunctionalGeneratorActive);
            }
        }

        /// <summary>
        /// Read from settings on every get, not cached, so a changed setting shows at the next
        /// binding refresh.
        /// </summary>
        public bool IsDeveloperMode => ApplicationSettings.GetSettingByKey("DeveloperMode", false);

        public bool IsEmbeddedMode => ApplicationSettings.GetSettingByKey("EmbeddedMode", false);

        public bool IsLoggingEnabled => ApplicationSettings.GetSettingByKey("LoggingEnabled", false);

        /// <summary>
        /// True when ApplicationPreparer found no other process of the application.
        /// </summary>
        public bool IsPrimaryAppInstance => !ApplicationPreparer.AnotherProcessFound;

        public bool OscilloscopeSwitcherChecked
        {
            get { return _oscilloscopeSwitcherChecked; }
            set { Set(ref _oscilloscopeSwitcherChecked, value); }
        }

        public bool OscilloscopeSwitcherEnabled
        {
            get { return _oscilloscopeSwitcherEnabled; }
            set { Set(ref _oscilloscopeSwitcherEnabled, value); }
        }

        public bool OscilloscopeDisableTimeExpired
        {
            get { return _oscilloscopeDisableTimeExpired; }
            set { Set(ref _oscilloscopeDisableTimeExpired, value); }
        }

        public Visibility OscilloscopeSwitcherVisibility
        {
            get { return _oscilloscopeSwitcherVisibility; }
            set { Set(ref _oscilloscopeSwitcherVisibility, value); }
        }

        public Visibility OscillogramViewerVisibility
        {
            get { return _oscillogramViewerVisibility; }
            set
            {
                if (Set(ref _oscillogramViewerVisibility, value))
                {
                    // Keeps the switcher and the viewer mutually exclusive: showing the viewer
                    // collapses the switcher, and the other way round.
                    OscilloscopeSwitcherVisibility = (value == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }

        public bool IsDataTransferringProcess
        {
            get { return _isDataTransferringProcess; }
            set
            {
                // Data transfer blocks the functional generator, so its availability is re-raised
                // on each real change.
                if (Set(ref _isDataTransferringProcess, value))
                    NotifyOfPropertyChange(() => FunctionalGeneratorActive);
            }
        }

        public OperationMode OperationMode
        {
            get { return _operationMode; }
            set
            {
                // The bool mode flags and the numeric value are derived from OperationMode, so
                // they are re-raised only when the mode actually changes.
                if (Set(ref _operationMode, value))
                {
                    NotifyOfPropertyChange(() => IsCurrentMode);
                    NotifyOfPropertyChange(() => IsSpeedMode);
                    NotifyOfPropertyChange(() => IsPositionMode);
                    NotifyOfPropertyChange(() => OperationModeValue);
                }
            }
        }

        public int OperationModeValue
        {
            get
            {
                // Maps the enum to the numeric OPMOD code sent to the drive: Current is 1, Speed
                // is 2, Position is 3, and anything else is 0.
                switch (OperationMode)
                {
                    case OperationMode.Position: return 3;
                    case OperationMode.Current: return 1;
                    case OperationMode.Speed: return 2;
                }
                return 0;
            }
        }

        public bool IsCurrentMode
        {
            get { return OperationMode == OperationMode.Current; }
            set
            {
                // Works like a radio button. Setting false keeps the current mode and writes
                // nothing. Setting true changes the mode locally, then writes OPMOD. For example,
                // checking this while in Speed mode sends 1.
                OperationMode = value ? OperationMode.Current : OperationMode;
                if (value)
                    SetOperationMode(OperationModeValue);
            }
        }

        public bool IsSpeedMode
        {
            get { return OperationMode == OperationMode.Speed; }
            set
            {
                OperationMode = value ? OperationMode.Speed : OperationMode;
                if (value)
                    SetOperationMode(OperationModeValue);
            }
        }

        public bool IsPositionMode
        {
            get { return OperationMode == OperationMode.Position; }
            set
            {
                OperationMode = value ? OperationMode.Position : OperationMode;
                if (value)
                    SetOperationMode(OperationModeValue);
            }
        }

        public override string DisplayName
        {
            get { return _displayName; }
            set { Set(ref _displayName, value); }
        }

        public IEnumerable<Status> Warnings
        {
            get { return _warnings; }
            set
            {
                // A new list whose content equals the old one is ignored, so repeated status
                // updates raise no change. A null on either side is always assigned.
                if (value != null && _warnings != null && _warnings.SequenceEqual(value))
                    return;
                // Logs only when a real list replaces another real list and logging is not
                // suppressed. The first assignment and the update right after a language change
                // are not logged.
                if (_warnings != null && value != null && _logNextErrorsWarnings)
                {
                    // A non-empty list is logged at warning level with the invariant names joined
                    // one per line; an empty list means the warnings went away and is logged at
                    // debug level.
                    if (value.Any())
                        Logger.Warn("Converter warnings:\r\n" + string.Join("\r\n", value.Select(w => w.GetInvariantName())));
                    else
                        Logger.Debug("Converter warnings have been cleared");
                }
                _warnings = value;
                NotifyOfPropertyChange(() => Warnings);
            }
        }

        public IEnumerable<Status> Errors
        {
            get { return _errors; }
            set
            {
                // Same skip-and-log rules as Warnings, but non-empty lists are logged at error
                // level.
                if (value != null && _errors != null && _errors.SequenceEqual(value))
                    return;
                if (_errors != null && value != null && _logNextErrorsWarnings)
                {
                    if (value.Any())
                        Logger.Error("Converter errors:\r\n" + string.Join("\r\n", value.Select(e => e.GetInvariantName())));
                    else
                        Logger.Debug("Converter errors have been cleared");
                }
                _errors = value;
                NotifyOfPropertyChange(() => Errors);
            }
        }

        public System.Windows.Media.Brush StatusbarColor
        {
            get { return _statusbarColor; }
            set { Set(ref _statusbarColor, value); }
        }

        public string CurrentDriveType
        {
            get { return _currentDriveType; }
            set { Set(ref _currentDriveType, value); }
        }

        public string CurrentMotorType
        {
            get { return _currentMotorType; }
            set { Set(ref _currentMotorType, value); }
        }

        public string ConverterSerialNumber
        {
            get { return _converterSerialNumber; }
            set { Set(ref _converterSerialNumber, value); }
        }

        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                if (Set(ref _isOnline, value))
                    NotifyOfPropertyChange(() => FunctionalGeneratorActive);
            }
        }

        public string PortName
        {
            get { return _portName; }
            set { Set(ref _portName, value); }
        }

        public bool IsConnecting
        {
            get { return _isConnecting; }
            set { Set(ref _isConnecting, value); }
        }

        public bool SoftwareServoEnableActive
        {
            get { return _softwareServoEnableActive; }
            set { Set(ref _softwareServoEnableActive, value); }
        }

        public bool SoftwareServoEnable
        {
            get { return _softwareServoEnable; }
            set
            {
                // Setting the same value does nothing, so SoftwareServoEnableChange never sends
                // the same enable or disable command twice in a row.
                if (value.Equals(_softwareServoEnable))
                    return;

                // When switching off while the generator is running, motion is stopped before the
                // servo is disabled.
                if (_softwareServoEnable && !value && FunctionalGeneratorStarted)
                    StopFunctionalGenerator();

                _softwareServoEnable = value;
                // SoftwareServoEnableChange reads the property, so the field must already hold the
                // new value at this point.
                SoftwareServoEnableChange();

                NotifyOfPropertyChange(() => SoftwareServoEnable);
                NotifyOfPropertyChange(() => FunctionalGeneratorActive);
            }
        }

        public bool ServoEnable
        {
            get { return _servoEnable; }
            set
            {
                if (_servoEnable.Equals(value))
                    return;

                // This value comes from the drive's SVEN status. When it drops, software enable is
                // forced off too, which goes through that setter and sends DisableServoBySoftware.
                _servoEnable = value;

                if (!value && SoftwareServoEnable)
                    SoftwareServoEnable = false;

                NotifyOfPropertyChange(() => ServoEnable);
                NotifyOfPropertyChange(() => FunctionalGeneratorActive);
            }
        }

        public bool FunctionalGeneratorStarted
        {
            get { return _functionalGeneratorStarted; }
            set { Set(ref _functionalGeneratorStarted, value); }
        }

        public bool? IsControlMode
        {
            get { return _isControlMode; }
            set
            {
                if (Set(ref _isControlMode, value))
                    NotifyOfPropertyChange(() => DisplayedInstructionTypes);
            }
        }

        public InstructionType CurrentInstruction
        {
            get { return _currentInstruction; }
            set
            {
                // Null and an unchanged selection are ignored. Otherwise the instruction is
                // written to the drive, and then the drive's default operation mode is applied.
                if (value == null || !Set(ref _currentInstruction, value)) 
                    return;

                ChangeInstruction(CurrentInstruction);
                _drive.SetDefaultOperationMode();
            }
        }

        public List<InstructionType> InstructionTypes
        {
            get { return _instructionTypes; }
            set { Set(ref _instructionTypes, value); }
        }

        public IEnumerable<InstructionType> DisplayedInstructionTypes 
            => InstructionTypes.Where(i => i.IsControlMode == _currentInstruction?.IsControlMode);

        public void OpenSettings()
        {
            // A new SettingsViewModel is created on each open, so nothing is kept from an earlier
            // visit.
            ActivateItemAsync(new SettingsViewModel(_db));
        }

        private void CloseSettings()
        {
            // Returns to the status page only when the settings page is showing; any other page
            // stays as it is.
            if (ActiveItem is SettingsViewModel)
                ActivateItemAsync(_statusViewModel);
        }

        public void CloseSerialPortConnection()
        {
            // Not awaited; the disconnect runs on the thread pool and its result comes back
            // through ConnectionStatusChanged.
            Task.Run(() => _drive.Disconnect());
        }
        
        public void OpenBlockDiagram()
        {
            ActivateItemAsync(_blockDiagramViewModel.Value);
        }

        public void OpenSynchronousOscilloscope()
        {
            // When a synchronous oscillogram from file is loaded, it is bound again to its keyed
            // view and shown instead of the live oscilloscope.
            if (_oscillogramReaderViewModel is SyncOscillogramReaderViewModel)
            {
                // Binding touches the WPF view, so it is done on the UI thread.
                Execute.OnUIThread(() => ViewModelBinder.Bind(_oscillogramReaderViewModel,
                    IoC.GetInstance(Type.GetType("QuataTix.Views.Workspace.SyncOscilloscopeView"), "SyncOscillogramReaderView") as SyncOscilloscopeView,
                    null));

                ActivateItemAsync(_oscillogramReaderViewModel);
                return;
            }
            ActivateItemAsync(_syncOscilloscopeViewModel);
        }

        public void OpenAsynchronousOscilloscope()
        {
            // Same re-binding as the synchronous case, this time with the asynchronous
            // oscilloscope view key.
            if (_oscillogramReaderViewModel is AsyncOscilloscopeViewModel)
            {
                Execute.OnUIThread(() => ViewModelBinder.Bind(_oscillogramReaderViewModel,
                    IoC.GetInstance(Type.GetType("QuataTix.Views.Workspace.AsyncOscilloscopeView"), "AsyncOscillogramReaderView") as AsyncOscilloscopeView,
                    null));

                ActivateItemAsync(_oscillogramReaderViewModel);
                return;
            }
            ActivateItemAsync(_asyncOscilloscopeViewModel);
        }

        public void OpenOscillogramFromFile()
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = LocExtension.GetLocalizedValue<string>("FileDialog_Oscillogram")+" (*.bmo)|*.bmo"
            };

            // ShowDialog returns bool?; null is treated the same as Cancel.
            if (!(openFileDialog.ShowDialog() ?? false)) 
                return;

            // OscillogramBinder is set as the formatter's SerializationBinder, so it resolves the
            // type names read from the stream.
            var formatter = new BinaryFormatter { Binder = new OscillogramBinder() };

            // The file is read and deserialized on the thread pool, so a large file does not block
            // the UI.
            Task.Run(() =>
            {
                using (var fs = new FileStream(openFileDialog.FileName, FileMode.Open))
                {
                    // Files larger than 2097152 bytes (2 MiB) get a progress dialog, opened on the
                    // UI thread.
                    if (fs.Length > 2097152)
                        Execute.OnUIThread(() => _dialogManager.ShowProgressDialog(LocExtension.GetLocalizedValue<string>("Progress_OscillogramDownloadTitle"), LocExtension.GetLocalizedValue<string>("Progress_OscillogramDownload")));

                    try
                    {
                        // The as cast gives null for an object of another type;
                        // ActivateOscillogram then matches neither branch and nothing opens.
                        var data = formatter.Deserialize(fs) as OscillogramData;

                        ActivateOscillogram(data);
                    }
                    finally
                    {
                        // Runs whether or not the dialog was shown and whether or not
                        // deserialization threw.
                        _dialogManager.CloseProgressDialogImmediately();
                    }
                }
            });
        }

        public void ActivateOscillogram(OscillogramData oscillogramData)
        {
            // The reader is chosen by the runtime type of the data; the synchronous type is
            // checked first.
            var syncOscillogramData = oscillogramData as SyncOscillogramData;
            if (syncOscillogramData != null)
            {
                // A new reader from IoC replaces any earlier one, so only the last loaded
                // oscillogram can be reopened.
                _oscillogramReaderViewModel = IoC.Get<SyncOscillogramReaderViewModel>();
                Execute.OnUIThread(() => ViewModelBinder.Bind(_oscillogramReaderViewModel,
                    IoC.GetInstance(Type.GetType("QuataTix.Views.Workspace.SyncOscilloscopeView"), "SyncOscillogramReaderView") as SyncOscilloscopeView,
                    null));
                // The page is activated before it gets its data through Initialize.
                ActivateItemAsync(_oscillogramReaderViewModel);
                (_oscillogramReaderViewModel as SyncOscillogramReaderViewModel)?.Initialize(syncOscillogramData);
                return;
            }

            var asyncOscillogramData = oscillogramData as AsyncOscillogramData;
            if (asyncOscillogramData != null)
            {
                _oscillogramReaderViewModel = IoC.Get<AsyncOscillogramReaderViewModel>();
                Execute.OnUIThread(() => ViewModelBinder.Bind(_oscillogramReaderViewModel,
                    IoC.GetInstance(Type.GetType("QuataTix.Views.Workspace.AsyncOscilloscopeView"), "AsyncOscillogramReaderView") as AsyncOscilloscopeView,
                    null));
                ActivateItemAsync(_oscillogramReaderViewModel);
                (_oscillogramReaderViewModel as AsyncOscillogramReaderViewModel)?.Initialize(asyncOscillogramData);
            }
        }

        public void CloseOscillogram()
        {
            // Returns to the live page that matches the reader's kind, then forgets the reader so
            // later Open*Oscilloscope calls show the live pages.
            if (_oscillogramReaderViewModel is SyncOscillogramReaderViewModel)
                ActivateItemAsync(_syncOscilloscopeViewModel);
            else if (_oscillogramReaderViewModel is AsyncOscilloscopeViewModel)
                ActivateItemAsync(_asyncOscilloscopeViewModel);

            _oscillogramReaderViewModel = null;
        }

        public void OpenFilterCalculator()
        {
            ActivateItemAsync(_filterCalculatorViewModel);
        }

        public void OpenFunctionalGeneratorSettings()
        {
            ActivateItemAsync(_functionalGeneratorSettingsViewModel);
        }

        public void OpenLog()
        {
            // The log opens in its own window, not as a workspace page.
            _windowManager.ShowWindow(_logViewModel.Value);
        }

        public void OpenStatus()
        {
            ActivateItemAsync(_statusViewModel);
        }

        public void OpenParameters()
        {
            ActivateItemAsync(_parameterViewModel.Value);
        }

        public void OpenTests()
        {
            ActivateItemAsync(_testsViewModel.Value);
        }

        public async void ShowSerialPortSettings()
        {
            // IsConnecting is raised before the dialog. Connect clears it on every path, including
            // when the dialog returns null on cancel.
            CloseSettings();
            IsConnecting = true;
            var result = await _dialogManager.ShowDialog<SerialPortSettings>(new SerialPortSettingsViewModel());
            await Connect(result);
        }

        public async void ShowMotorAndDriveConfiguration()
        {
            var config = await _dialogManager.ShowDialog<DriveConfiguration>(new MotorAndDriveConfigurationViewModel(_db, _drive));
            // A null result means the dialog was cancelled, and nothing is applied.
            if (config != null)
                await ConfigurationManager.SetConfiguration(_drive, _dialogManager, _db, config);
        }

        public void ShowAbout()
        {
            _windowManager.ShowDialog(IoC.Get<AboutViewModel>());
        }

        public void ShowHelp()
        {
            var server = IoC.Get<IHelpServer>();
            // The help server is started before each use. The browser URL is its address plus the
            // culture name and a slash, such as "en-US/".
            server.Start();
            if (ApplicationSettings.GetSettingByKey("OpenHelpInBrowser", false))
                WebBrowserHelper.OpenLink(server.Address + LocalizeDictionary.CurrentCulture.Name + "/");
            else
                _windowManager.ShowWindow(IoC.Get<HelpViewModel>());
        }

        public void ShowSupport()
        {
            // Opens the vendor's support contact page in the default browser.
            WebBrowserHelper.OpenLink("http://vendor.example/contacts");
        }

        public void Exit()
        {
            // Caliburn's TryCloseAsync lets close guards on the conductor and its active item
            // cancel the exit.
            TryCloseAsync();
        }
        #endregion

        #region Service
        private void UpdateInstructionInterfaceType()
        {
            // Reads INST from the drive, not from the database. The backing field is set directly,
            // so the CurrentInstruction setter does not write the value back to the drive.
            var inst = _drive.GetParameter("INST").Value;
            _currentInstruction = _db.InstructionTypes.Local.FirstOrDefault(i => i.Value == inst);
            // An unknown INST value is logged and replaced by the first local type; First throws
            // if the list is empty.
            if (_currentInstruction == null)
            {
                Logger.Error($"INST parameter value not valid, value: {inst}");
                _currentInstruction = _db.InstructionTypes.Local.First();
            }
            NotifyOfPropertyChange(() => CurrentInstruction);

            CheckCurrentInstruction();
        }

        private void CheckCurrentInstruction()
        {
            // MTMOD and ENMOD are treated as flags that are on only when they equal 1.
            var mtmod = _drive.GetParameter("MTMOD").Value.Equals(1);
            var enmod = _drive.GetParameter("ENMOD").Value.Equals(1);
            // If the instruction's kind, the cached IsControlMode and the two drive flags do not
            // all agree, ChangeInstruction rewrites all of them. A null IsControlMode always
            // disagrees.
            if (CurrentInstruction.IsControlMode != IsControlMode || mtmod != IsControlMode || enmod != IsControlMode)
                ChangeInstruction(CurrentInstruction);
        }

        public void SoftwareServoEnableSwitch()
        {
            SoftwareServoEnable = !SoftwareServoEnable;
        }

        public void SoftwareServoEnableChange()
        {
            if (!SoftwareServoEnable)
            {
                // The disable command is sent right away, and the toggle is then locked for 750
                // ms. The one-shot System.Timers.Timer unlocks it from a thread-pool thread.
                _drive.DisableServoBySoftware();

                SoftwareServoEnableActive = false;

                var timer = new Timer
                {
                    AutoReset = false,
                    Interval = 750
                };

                timer.Elapsed += (s, e) => SoftwareServoEnableActive = true;
                timer.Start();
            }
            else if (SoftwareServoEnable)
            {
                _drive.EnableServoBySoftware();
            }
        }

        public void SetOperationMode(int opmod)
        {
            // Only writes the parameter. The drive reports back through OperationModeChanged,
            // which sets OperationMode again.
            _drive.SetParameterValue("OPMOD", opmod);
        }

        public void ControlModeChange(object sender, KeyEventArgs e)
        {
            // Only the Space key switches the control mode; other keys are ignored.
            if (e.Key == Key.Space) 
                ControlModeChange();
        }

        public async void ControlModeChange()
        {
            // Refused while the servo is enabled. Raising IsControlMode makes the bound toggle
            // read the unchanged value again, which undoes the user's click.
            if (ServoEnable)
            {
                NotifyOfPropertyChange(() => IsControlMode);
                MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_OpeartionFromPCWhenServoEnable"));
                return;
            }

            // Same refusal when the drive's HWEN status is on.
            if (_drive.GetStatus("HWEN").Value)
            {
                NotifyOfPropertyChange(() => IsControlMode);
                MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_OpeartionFromPCWhenHWServoEnable"));
                return;
            }

            // Raised here too, because the toggle should only follow the result of the change
            // below, not the click.
            NotifyOfPropertyChange(() => IsControlMode);

            if (!CurrentInstruction.IsControlMode)
            {
                // Switches to the instruction whose Value is 1; First throws if no such type
                // exists.
                ChangeInstruction(InstructionTypes.First(i => i.Value == 1));
                _drive.SetDefaultOperationMode();
            }
            else if (CurrentInstruction.IsControlMode)
            {
                // Otherwise the user picks one of the non-control instructions; a null result
                // means cancel and nothing changes.
                var selectedItem = await _dialogManager.ShowDialog<InstructionType>(
                    new InstructionSettingsViewModel(
                        InstructionTypes
                            .Where(i => !i.IsControlMode)
                            .ToList()));

                if (selectedItem != null)
                {
                    ChangeInstruction(selectedItem);
                    _drive.SetDefaultOperationMode();
                }
            }
        }

        private void ClearErrorsAndWarnings()
        {
            // Both lists are replaced by arrays of the same length, and their notifications make
            // the bindings refresh after the culture change. Logging is switched off, so the next
            // status update is not logged as a new set of errors or warnings.
            _errors = new Status[_errors.Count()];
            _warnings = new Status[_warnings.Count()];
            NotifyOfPropertyChange(() => Errors);
            NotifyOfPropertyChange(() => Warnings);
            _logNextErrorsWarnings = false;
        }

        public async Task AutoConnect()
        {
            CloseSettings();
            IsConnecting = true;
            // Connector chooses the port settings; a null result ends in Connect with IsConnecting
            // cleared.
            var result = await Connector.PickPortSettings(_db, _dialogManager);
            await Connect(result);
        }

        private async Task Connect(SerialPortSettings settings)
        {
            // Null means no port was chosen, so only the connecting flag is cleared.
            if (settings == null)
            {
                IsConnecting = false;
                return;
            }

            await _dialogManager.ShowProgressDialog(
                LocExtension.GetLocalizedValue<string>("Progress_ConnectionTitle"),
                LocExtension.GetLocalizedValue<string>("Progress_Connection"));

            // The result message below uses CurrentDriveType, CurrentMotorType and
            // ConverterSerialNumber as they are after Connect returns, updated by the drive's
            // events.
            await _drive.Connect(settings);

            // The ConnectionNotification setting defaults to true. When it is false, the progress
            // dialog just closes without a summary.
            if (ApplicationSettings.GetSettingByKey("ConnectionNotification", true))
                _dialogManager.CloseProgressDialog(
                    LocExtension.GetLocalizedValue<string>("Progress_ConnectionResultTitle"),
                    string.Format(LocExtension.GetLocalizedValue<string>("Progress_ConnectionResult"), CurrentDriveType, CurrentMotorType, ConverterSerialNumber));
            else
                await _dialogManager.CloseProgressDialogImmediately();
            IsConnecting = false;
        }

        public async Task SetDefaultParametersValues()
        {
            await _dialogManager.ShowProgressDialog(
                LocExtension.GetLocalizedValue<string>("Progress_SetDefaultParametersValuesTitle"),
                LocExtension.GetLocalizedValue<string>("Progress_SetDefaultParametersValues"));
            // The counts from the result fill the message placeholders in this order: set,
            // defaulted, skipped, not set.
            var result = await _drive.SetDefaultParametersValues();

            _dialogManager.CloseProgressDialog(
                LocExtension.GetLocalizedValue<string>("Box_DefaultParametersValuesSettedTitle"),
                string.Format(LocExtension.GetLocalizedValue<string>("Box_DefaultParametersValuesSetted"),
                    result.SetCount,
                    result.WithDefaultValuesCount,
                    result.SkippedCount,
                    result.NotSetCount));
        }

        public void StartOscilloscope()
        {
            // If the active page is not an oscilloscope, nothing starts and the switcher ends up
            // unchecked.
            var oscilloscope = ActiveItem as IOscilloscope;
            oscilloscope?.StartOscilloscope();

            // Only the synchronous oscilloscope counts as a data transfer, which makes
            // FunctionalGeneratorActive false while it runs.
            if (oscilloscope is SyncOscilloscopeViewModel)
                IsDataTransferringProcess = oscilloscope.IsStarted;

            OscilloscopeSwitcherChecked = oscilloscope?.IsStarted ?? false;

            // Oscilloscope start/stop is locked for 500 ms only when it really started. The
            // generator is locked for 1500 ms in every case.
            if (OscilloscopeSwitcherChecked)
                DisableStartStopOscilloscope(500);
            
            DisableStartStopFunctionalGenerator(1500);
        }

        public void StopOscilloscope()
        {
            // Does nothing unless the switcher shows the oscilloscope as running.
            if (!OscilloscopeSwitcherChecked)
                return;
            (ActiveItem as IOscilloscope)?.StopOscilloscope();
            OscilloscopeSwitcherChecked = false;
            DisableStartStopOscilloscope(500);
            DisableStartStopFunctionalGenerator(1500);
        }

        public void DisableStartStopOscilloscope(int time)
        {
            // Sets the lock and starts a one-shot System.Timers.Timer that clears it after the
            // given number of milliseconds. The timer's Elapsed handler runs on a thread-pool
            // thread.
            OscilloscopeDisableTimeExpired = false;
            var timer = new Timer(time) {AutoReset = false};
            timer.Elapsed += (sender, args) => OscilloscopeDisableTimeExpired = true;
            timer.Start();
        }

        public void DisableStartStopFunctionalGenerator(int time)
        {
            // Same lock pattern; the setter also re-raises FunctionalGeneratorActive, so the
            // generator controls turn off at once.
            FunctionalGeneratorDisableTimeExpired = false;
            var timer = new Timer(time) { AutoReset = false };
            timer.Elapsed += (sender, args) => FunctionalGeneratorDisableTimeExpired = true;
            timer.Start();
        }

        public void SaveParametersToFile()
        {
            // The default file name is the drive and motor invariant names joined by " - ".
            var sfd = new SaveFileDialog
            {
                FileName = _drive.DriveType.GetInvariantName() + " - " + _drive.Motor.GetInvariantName(),
                Filter = LocExtension.GetLocalizedValue<string>("FileDialog_Parameters") + " (*.xml)| *.xml|" + "Excel (*.xlsx)| *.xlsx",
                AddExtension = true
            };

            if (sfd.ShowDialog() == true)
            {
                // FileMode.Create replaces any existing file before the data is written.
                using (var fs = new FileStream(sfd.FileName, FileMode.Create))
                {
                    var indexBsComparer = new IndexBSComparer();
                    // Parameters are ordered by IndexBS with IndexBSComparer before they are
                    // written in either format.
                    var parameters = _db.Parameters.Local.OrderBy(p => p.IndexBS, indexBsComparer).ToList();

                    // FilterIndex is 1-based and follows the order of the filter string: 1 is XML,
                    // 2 is Excel.
                    switch (sfd.FilterIndex)
                    {
                        case 1:
                            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<Parameter>));
                            serializer.Serialize(fs, parameters);
                            break;

                        case 2:
                            var workbook = new XLWorkbook();
                            var sheetName = _drive.DriveType.GetInvariantName() + " - " + _drive.Motor.GetInvariantName();
                            // When both drive and motor are unknown, the sheet takes the English
                            // text for an unknown configuration.
                            if (_drive.DriveType.IsUnknown() && _drive.Motor.IsUnknown())
                                sheetName = LocExtension.GetLocalizedValue<string>("Drive_UnknownConfiguration", CultureInfo.GetCultureInfo("en-US"));
                            // Excel allows at most 31 characters in a sheet name; the name is cut
                            // to 30.
                            if (sheetName.Length > 30)
                                sheetName = sheetName.Substring(0, 30);

                            ExcelHelper.FillParametersSheet(workbook.Worksheets.Add(sheetName), parameters);
                            workbook.SaveAs(fs);
                            workbook.Dispose();
                            break;
                    }
                }
            }
        }

        public void ReadParametersFromFile()
        {
            // Refused while the servo is enabled, so parameters are not written to a running
            // drive.
            if (_servoEnable)
            {
                MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_ReadParametersFromFileWhenServoEnabled"));
                return;
            }

            var ofd = new OpenFileDialog
            {
                Filter = LocExtension.GetLocalizedValue<string>("FileDialog_Parameters") + " (*.xml)|*.xml"
            };

            if (ofd.ShowDialog() == true)
                using (var fs = new FileStream(ofd.FileName, FileMode.Open))
                {
                    try
                    {
                        Logger.Trace("Updating parameters from a file was started");

                        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<Parameter>));
                        // The file must hold an XML-serialized List<Parameter>; the values are
                        // then pushed to the device.
                        var parameters = (List<Parameter>)serializer.Deserialize(fs);
                        _drive.SyncParameters(parameters, Direction.ToDevice);
                    }
                    catch
                    {
                        // Any exception from reading or syncing shows a localized error box and
                        // logs the same message in English.
                        MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_ReadParametersDeserializeFail"));
                        Logger.Warn(LocExtension.GetLocalizedValue<string>("Box_Error_ReadParametersDeserializeFail", CultureInfo.GetCultureInfo("en-US")));
                    }
                }
        }

        public void ReadParametersFromDrive()
        {
            // Runs on the thread pool and is not awaited, so the UI stays responsive during the
            // read.
            Task.Run(() => _drive.SyncParameters(Direction.FromDevice));
        }

        public void ReadFromDrive()
        {
            // Same drive call as ReadParametersFromDrive.
            Task.Run(() => _drive.SyncParameters(Direction.FromDevice));
        }

        public async void SaveParametersToEeprom()
        {
            if (_servoEnable)
            {
                MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_SaveToEEPROMWhenServoEnable"));
                return;
            }

            // Refused while the servo is enabled; otherwise the EEPROM save runs on the thread
            // pool.
            await Task.Run(() => _drive.SaveToEEPROM());
        }

        public async void SetSerialNumber()
        {
            await _dialogManager.ShowDialog(new SerialNumberSettingViewModel(_drive));
        }

        public async void SaveParametersToEEPROMDefaultArea()
        {
            if (_servoEnable)
            {
                MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_CommandWhenServoEnabled"));
                return;
            }

            // Passes a fixed three-byte argument; SaveParametersToRamAndEEPROMDefaultArea differs
            // only in its first byte.
            await Task.Run(() => _drive.SaveParametersToDefaultArea(new byte[] { 0, 0, 0 }));
        }

        public async void SaveParametersToRamAndEEPROMDefaultArea()
        {
            if (_servoEnable)
            {
                MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_CommandWhenServoEnabled"));
                return;
            }

            await Task.Run(() => _drive.SaveParametersToDefaultArea(new byte[] { 1, 0, 0 }));
        }

        public void LoadParametersFromEEPROMDefaultArea()
        {
            if (_servoEnable)
            {
                MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_CommandWhenServoEnabled"));
                return;
            }

            // Unlike the save commands, this runs on the calling thread.
            _drive.LoadParametersFromDefaultArea();
        }

        public void StartFunctionalGenerator()
        {
            // The lock is set before the command, so the controls are disabled even if the drive
            // refuses to start.
            DisableStartStopFunctionalGenerator(500);

            // FunctionalGeneratorStarted follows only what the drive reports. Any state other than
            // HasBeenExecuted counts as not started.
            if (_drive.StartMotion() == CommandExecutionState.HasBeenExecuted)
            {
                Logger.Trace("Functional Generator was started");
                FunctionalGeneratorStarted = true;
            }
            else
            {
                Logger.Trace("Functional Generator not started");
                FunctionalGeneratorStarted = false;
            }
        }

        public void StopFunctionalGenerator()
        {
            DisableStartStopFunctionalGenerator(500);

            // If the stop command is not executed, the generator is still treated as running.
            if (_drive.StopMotion() == CommandExecutionState.HasBeenExecuted)
            {
                Logger.Trace("Functional Generator was stopped");
                FunctionalGeneratorStarted = false;
            }
            else
            {
                Logger.Trace("Functional Generator not stopped");
                FunctionalGeneratorStarted = true;
            }
        }

        public async void Reset()
        {
            var status = _drive.GetStatus("HWEN");

            // A null HWEN status does not block the reset; only a confirmed hardware enable does.
            if (status != null && status.Value)
            {
                MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_ResetWhenHWEnable"));
                return;
            }

            _drive.ResetServo();

            // After a 1 s delay the parameters are read again and the limited set of calculated
            // parameters is recomputed, in a continuation on the thread pool.
            await Task.Delay(1000).ContinueWith(a =>
            {
                _drive.SyncParameters(Direction.FromDevice);
                ConfigurationManager.CalculateParameters(_drive, _db, ConfigurationManager.LimitedUpdateCalculatedParameters);
                Logger.Trace("Reset operation completed successfully");
            });
        }
        
        public void ChangeLanguage(string name)
        {
            // Setting the culture fires the handler registered in the constructor, which clears
            // errors and warnings; the choice is then saved under "Language".
            LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo(name);
            ApplicationSettings.SetSettingByKey("Language", name);
        }

        public void ChangeInstruction(InstructionType newInstruction)
        {
            Logger.Trace("Changing the current instruction to " + newInstruction.InvariantName);
            
            // Acts only when the servo is on (software or hardware) and the given enable mode is
            // 1. The fields are set so that assigning false passes the setter's equality check and
            // runs the full disable path (stop generator, DisableServoBySoftware, 750 ms lock).
            // ServoEnable is cleared without a notification.
            void ResetServoToSoftware(decimal enableMode)
            {
                if (!(SoftwareServoEnable || ServoEnable)) return;

                if (enableMode == 1)
                {
                    _softwareServoEnable = true;
                    _servoEnable = false;
                    SoftwareServoEnable = false;
                }
            }

            // Checked with ENMOD both before and after the change, so the servo is dropped if the
            // old mode or the new mode is 1.
            ResetServoToSoftware(_drive.GetParameter("ENMOD").Value);

            if (newInstruction.IsControlMode)
            {
                // A control instruction sets both MTMOD and ENMOD to 1; any other sets both to 0.
                _drive.SetParameterValue("MTMOD", 1);
                _drive.SetParameterValue("ENMOD", 1);
                IsControlMode = true;
            }
            else
            {
                _drive.SetParameterValue("MTMOD", 0);
                _drive.SetParameterValue("ENMOD", 0);
                IsControlMode = false;
            }

            ResetServoToSoftware(_drive.GetParameter("ENMOD").Value);

            // The field takes the instance from InstructionTypes with the same Id, so it is the
            // same object as the list items. First throws if the Id is not in the list.
            _currentInstruction = InstructionTypes.First(i => (i.Id == newInstruction.Id));
            NotifyOfPropertyChange(() => CurrentInstruction);
            NotifyOfPropertyChange(() => DisplayedInstructionTypes);

            // INST is written last, after the mode flags and the local state.
            _drive.SetParameterValue("INST", newInstruction.Value);

            Logger.Info("Instruction changed to " + CurrentInstruction.InvariantName);
        }

        private void UpdateStatusbar()
        {
            IsOnline = _drive.IsOnline;
            PortName = _drive.PortName;
            // Only active statuses are kept. New lists are built on every update, but the setters
            // ignore lists with unchanged content.
            Errors = _drive.Errors.Where(e => e.Value).ToList();
            Warnings = _drive.Warnings.Where(w => w.Value).ToList();

            // Set after the assignments, so the one update that follows a language change stays
            // unlogged.
            _logNextErrorsWarnings = true;

            SetStatusbarColor();
        }
        
        private void SetStatusbarColor()
        {
            // Errors win over warnings. With neither, the color shows online (green) or offline
            // (gray).
            if (Warnings.Any() && !Errors.Any())
            {
                StatusbarColor = (System.Windows.Media.Brush)Application.Current.FindResource("StatusbarYellowColor");
            }
            else if (Errors.Any())
            {
                StatusbarColor = (System.Windows.Media.Brush)Application.Current.FindResource("StatusbarRedColor");
            }
            else
            {
                if (IsOnline)
                {
                    StatusbarColor = (System.Windows.Media.Brush)Application.Current.FindResource("StatusbarGreenColor");
                }
                else
                {
                    StatusbarColor = (System.Windows.Media.Brush)Application.Current.FindResource("StatusBarGrayColor");
                }
            }
        }

        private void OnActivationProcessed(object sender, ActivationProcessedEventArgs e)
        {
            var oscilloscope = e.Item as IOscilloscope;
            if (oscilloscope != null)
            {
                // Read-only mode means a loaded oscillogram is shown: the start/stop switcher is
                // disabled and the viewer controls appear.
                if (oscilloscope.IsReadonlyMode)
                {
                    OscilloscopeSwitcherEnabled = false;
                    OscillogramViewerVisibility = Visibility.Visible;
                }
                else
                {
                    OscilloscopeSwitcherEnabled = true;
                    OscillogramViewerVisibility = Visibility.Collapsed;
                }
            }
            else
            {
                // Any page other than an oscilloscope disables the switcher and hides the viewer.
                OscilloscopeSwitcherEnabled = false;
                OscillogramViewerVisibility = Visibility.Collapsed;
            }
        }

        private void OnDataTransferEnded()
        {
            IsDataTransferringProcess = false;
            // The oscilloscope switcher is unchecked when the transfer ends.
            OscilloscopeSwitcherChecked = false;
        }

        private void OnDataTransferStarted()
        {
            IsDataTransferringProcess = true;
        }

        private void OnConnectionStatusChanged()
        {
            UpdateStatusbar();

            // UpdateStatusbar has just refreshed IsOnline, so the branch below sees the new
            // connection state.
            if (!IsOnline)
            {
                DisplayName = "QuataTix";
                // The field is cleared directly, so no disable command is sent to a drive that is
                // offline; only the binding is refreshed.
                _softwareServoEnable = false;
                NotifyOfPropertyChange(() => SoftwareServoEnable);
            }
            else
            {
                // Null forces the next CheckCurrentInstruction to re-apply the instruction to the
                // newly connected drive.
                IsControlMode = null;
                // The port name is added to the title only when ShowPortInTitlebar is on.
                DisplayName = ApplicationSettings.GetSettingByKey("ShowPortInTitlebar", false) == true ? "QuataTix [" + PortName + "]" : "QuataTix";
            }
        }

        private void OnInstructionInterfaceChanged()
        {
            UpdateInstructionInterfaceType();
        }

        private void OnOperationModeChanged()
        {
            // Uses the same int cast as the constructor; the setter raises the mode flags only on
            // a real change.
            OperationMode = (OperationMode) (int) _drive.GetParameter("OPMOD").Value;
        }

        private void OnDriveTypeChanged()
        {
            CurrentDriveType = _drive.DriveType.Type;
        }

        private void OnMotorTypeChanged()
        {
            CurrentMotorType = _drive.Motor.Type;
        }

        private void OnSerialNumberChanged()
        {
            var serialNumberHigh = Convert.ToUInt32(_drive.GetParameter("SNH").Value);
            var serialNumberLow = Convert.ToUInt32(_drive.GetParameter("SNL").Value);
            // The high word is shifted 16 bits and added to the low word, then printed as nine
            // digits after "D". For example, SNH 1 and SNL 2 give 65538, so the result is
            // "D000065538".
            ConverterSerialNumber = $"D{((serialNumberHigh << 16) + serialNumberLow):D9}";
        }
        
        private void OnDriveStatusUpdated()
        {
            UpdateStatusbar();
            // SVEN drives ServoEnable; when it drops, that setter also switches software enable
            // off.
            ServoEnable = _drive.GetStatus("SVEN").Value;
        }

        protected override async void OnViewReady(object view)
        {
            base.OnViewReady(view);

            // ConnectOnStartup defaults to true, so auto-connect runs unless the setting turns it
            // off.
            if (ApplicationSettings.GetSettingByKey("ConnectOnStartup", true))
                await AutoConnect();
        }
        #endregion
    }
}
