/*
 * Hosts the settings pages as a conductor with one active screen. ItemSelected maps a menu key to
 * a page view model resolved from IoC and activates it. While the conductor is active, the
 * database context has auto-save off and change tracking on. Edits from all pages therefore
 * collect until SaveChanges or DiscardChanges is called.
 */
using QuataTix.Infrastructure;
using QuataTix.ViewModels.Workspace.Settings;
using QuataTix.Views.InternalControls;
using Caliburn.Micro;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.ViewModels.Workspace
{
    public class SettingsViewModel : Conductor<LocalizedScreen>
    {
        private readonly IDatabaseContext _db;
        private bool _firstElementSelected;

        public SettingsViewModel(IDatabaseContext databaseContext)
        {
            _db = databaseContext;
        }

        public bool FirstElementSelected
        {
            get => _firstElementSelected;
            set => Set(ref _firstElementSelected, value);
        }

        /// <summary>
        /// Each known key activates a page resolved from IoC, which replaces the current active
        /// item. CalculationSettings instead closes the active page and leaves none open. An
        /// unknown key changes nothing.
        /// </summary>
        public void ItemSelected(string item)
        {
            switch (item)
            {
                case "ParameterSettings":
                    ActivateItemAsync(IoC.Get<ParameterSettingsViewModel>());
                    break;
                case "ParameterGroupManagement":
                    ActivateItemAsync(IoC.Get<ParameterGroupManagementViewModel>());
                    break;
                case "ParameterDetailManagement":
                    ActivateItemAsync(IoC.Get<ParameterDetailManagementViewModel>());
                    break;
                case "UnitsManagement":
                    ActivateItemAsync(IoC.Get<UnitsSettingsViewModel>());
                    break;
                case "StatusSettings":
                    ActivateItemAsync(IoC.Get<StatusSettingsViewModel>());
                    break;
                case "StatusGroupManagement":
                    ActivateItemAsync(IoC.Get<StatusGroupManagementViewModel>());
                    break;
                case "OscilloscopeSignalsSettings":
                    ActivateItemAsync(IoC.Get<OscilloscopeSignalSettingsViewModel>());
                    break;
                case "OscilloscopeLogicSignalsSettings":
                    ActivateItemAsync(IoC.Get<OscilloscopeLogicSignalSettingsViewModel>());
                    break;
                case "SignalGroupSettings":
                    ActivateItemAsync(IoC.Get<SignalGroupsSettingsViewModel>());
                    break;
                case "CalculationSettings":
                    DeactivateItemAsync(ActiveItem, close: true);
                    break;
                case "MotorManagement":
                    ActivateItemAsync(IoC.Get<MotorManagementViewModel>());
                    break;
                case "DriveTypeManagement":
                    ActivateItemAsync(IoC.Get<DriveTypeManagementViewModel>());
                    break;

                case "InstructionTypeSettings":
                    ActivateItemAsync(IoC.Get<InstructionTypeSettingsViewModel>());
                    break;

                case "SamplingRateSettings":
                    ActivateItemAsync(IoC.Get<SamplingRateSettingsViewModel>());
                    break;
            }
        }

        /// <summary>
        /// Writes every change the tracking context collected while auto-save was off.
        /// </summary>
        public void SaveChanges()
        {
            _db.SaveChanges();
        }

        /// <summary>
        /// Reverts the tracked changes made on any page since the last save.
        /// </summary>
        public void DiscardChanges()
        {
            _db.UndoChanges();
        }

        /// <summary>
        /// Unsaved edits are discarded when leaving, and the auto-save and auto-track flags are set
        /// back to the opposite of their values in OnActivatedAsync.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Edits are undone while auto-save is still off, before either flag changes.
            _db.UndoChanges();
            _db.AutoTrackChangesEnabled = false;
            _db.AutoSaveChangesEnabled = true;
            await base.OnDeactivateAsync(false, cancellationToken);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // The base activation runs first. Then saving switches to manual, the first menu entry
            // is marked selected, and its page, ParameterSettings, opens by default.
            await base.OnActivatedAsync(cancellationToken);
            _db.AutoSaveChangesEnabled = false;
            _db.AutoTrackChangesEnabled = true;
            FirstElementSelected = true;
            ItemSelected("ParameterSettings");
        }

        /// <summary>
        /// The attached view is cast to LocalizedUserControl, so a view of any other type throws
        /// InvalidCastException. CheckLocale runs each time a view attaches.
        /// </summary>
        protected override void OnViewAttached(object view, object context)
        {
            ((LocalizedUserControl)view).CheckLocale();
        }
    }
}
