/*
 * Gathers the parameters, sorted by IndexBS through IndexBSComparer, along with the update
 * conditions, parameter groups, details and units from the database context's local cache. Load
 * rebuilds all five collections at construction and on each DbChanged. AddNewParameter opens a
 * dialog and, when it returns true, rebuilds only the sorted parameter list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Helpers;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.ViewModels.Workspace.Settings
{
    public class ParameterSettingsViewModel : LocalizedScreen
    {
        private readonly IDialogManager _dialogManager;
        /// <summary>
        /// Not readonly because it is passed by ref to NewParameterViewModel, which may replace the
        /// reference held here.
        /// </summary>
        private IDatabaseContext _db;

        private ObservableCollection<Parameter> _parameters;
        private ObservableCollection<UpdateCondition> _updateConditions;
        private ObservableCollection<ParameterGroup> _groups;
        private ObservableCollection<Detail> _details;
        private ObservableCollection<Unit> _units;

        public ParameterSettingsViewModel(IDatabaseContext db, IDialogManager dialogManager)
        {
            _dialogManager = dialogManager;
            _db = db;

            _db.DbChanged += Load;
            Load();
        }

        /// <summary>
        /// Async void, so callers cannot await it; control returns to the caller at the first await
        /// while the dialog is open.
        /// </summary>
        public async void AddNewParameter()
        {
            var dialogResult = await _dialogManager.ShowDialog<bool>(new NewParameterViewModel(ref _db));

            // A false result leaves Parameters as it was.
            if(!dialogResult) return;

            var comparer = new IndexBSComparer();
            // Reading Local again picks up any parameter the dialog added, and sorts it the same
            // way as Load does.
            var sortedparams = _db.Parameters.Local.OrderBy(p => p.IndexBS, comparer).ToList();
            Parameters = new ObservableCollection<Parameter>(sortedparams);
        }

        public void Load()
        {
            var comparer = new IndexBSComparer();
            var sortedparams = _db.Parameters.Local.OrderBy(p => p.IndexBS, comparer).ToList();
            Parameters = new ObservableCollection<Parameter>(sortedparams);

            UpdateConditions = _db.UpdateConditions.Local.ToObservableCollection();
            Groups = _db.ParameterGroups.Local.ToObservableCollection();
            Details = _db.Details.Local.ToObservableCollection();
            Units = _db.Units.Local.ToObservableCollection();
        }

        public ObservableCollection<Parameter> Parameters
        {
            get => _parameters;
            set => Set(ref _parameters, value);
        }

        public ObservableCollection<UpdateCondition> UpdateConditions
        {
            get => _updateConditions;
            set => Set(ref _updateConditions, value);
        }

        public ObservableCollection<ParameterGroup> Groups
        {
            get => _groups;
            set => Set(ref _groups, value);
        }

        public ObservableCollection<Detail> Details
        {
            get => _details;
            set => Set(ref _details, value);
        }

        public ObservableCollection<Unit> Units
        {
            get => _units;
            set => Set(ref _units, value);
        }
    }
}
