using QuataTix.Infrastructure;
using QuataTix.ViewModels.Workspace.Settings;
using QuataTix.Views.InternalControls;
using Caliburn.Micro;

namespace QuataTix.ViewModels.Workspace
{
    /// <summary>
    /// Hosts the settings pages. While active it switches the database context to manual save with
    /// change tracking on.
    /// </summary>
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
        /// Each page is resolved from IoC on every selection. "CalculationSettings" has no page and
        /// closes the active item instead. Unknown names do nothing.
        /// </summary>
        public void ItemSelected(string item)
        {
            switch (item)
            {
                case "ParameterSettings":
                    ActivateItem(IoC.Get<ParameterSettingsViewModel>());
                    break;
                case "ParameterGroupManagement":
                    ActivateItem(IoC.Get<ParameterGroupManagementViewModel>());
                    break;
                case "ParameterDetailManagement":
                    ActivateItem(IoC.Get<ParameterDetailManagementViewModel>());
                    break;
                case "UnitsManagement":
                    ActivateItem(IoC.Get<UnitsSettingsViewModel>());
                    break;
                case "StatusSettings":
                    ActivateItem(IoC.Get<StatusSettingsViewModel>());
                    break;
                case "StatusGroupManagement":
                    ActivateItem(IoC.Get<StatusGroupManagementViewModel>());
                    break;
                case "OscilloscopeSignalsSettings":
                    ActivateItem(IoC.Get<OscilloscopeSignalSettingsViewModel>());
                    break;
                case "OscilloscopeLogicSignalsSettings":
                    ActivateItem(IoC.Get<OscilloscopeLogicSignalSettingsViewModel>());
                    break;
                case "SignalGroupSettings":
                    ActivateItem(IoC.Get<SignalGroupsSettingsViewModel>());
                    break;
                case "CalculationSettings":
                    // Closes the current page so that nothing is shown for this entry.
                    DeactivateItem(ActiveItem, close: true);
                    break;
                case "MotorManagement":
                    ActivateItem(IoC.Get<MotorManagementViewModel>());
                    break;
                case "DriveTypeManagement":
                    ActivateItem(IoC.Get<DriveTypeManagementViewModel>());
                    break;

                case "InstructionTypeSettings":
                    ActivateItem(IoC.Get<InstructionTypeSettingsViewModel>());
                    break;

                case "SamplingRateSettings":
                    ActivateItem(IoC.Get<SamplingRateSettingsViewModel>());
                    break;
            }
        }

        public void SaveChanges()
        {
            _db.SaveChanges();
        }

        public void DiscardChanges()
        {
            _db.UndoChanges();
        }

        /// <summary>
        /// Unsaved edits are discarded when leaving, and the auto-save and auto-track flags are set
        /// back to the opposite of their values in OnActivate.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            _db.UndoChanges();
            _db.AutoTrackChangesEnabled = false;
            _db.AutoSaveChangesEnabled = true;
            // The base is always passed false, whatever the close argument was.
            base.OnDeactivate(false);
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Auto-save is turned off so that edits stay pending until SaveChanges or
            // DiscardChanges is called.
            _db.AutoSaveChangesEnabled = false;
            _db.AutoTrackChangesEnabled = true;
            // Opens with the first entry highlighted and its page, ParameterSettings, shown, so
            // the page matches the selection.
            FirstElementSelected = true;
            ItemSelected("ParameterSettings");
        }

        protected override void OnViewAttached(object view, object context)
        {
            ((LocalizedUserControl)view).CheckLocale();
        }
    }
}
