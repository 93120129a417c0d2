/*
 * Lists the parameter groups from the database context's local cache, plus a second list of every
 * group except the selected one, for picking child groups. Load replaces Groups with a fresh
 * collection at construction and whenever the context raises DbChanged. Both Load and the
 * SelectedGroup setter raise the ChildGroups change notice, so the exclusion list is rebuilt after
 * either a reload or a new selection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;

namespace QuataTix.ViewModels.Workspace.Settings
{
    internal class ParameterGroupManagementViewModel : LocalizedScreen
    {
        private readonly IDatabaseContext _db;

        private ObservableCollection<ParameterGroup> _groups;

        private ParameterGroup _selectedGroup;

        public ParameterGroupManagementViewModel(IDatabaseContext database)
        {
            _db = database;
            // Load runs before the handler is hooked, so Groups is filled before ChildGroups can
            // be read.
            Load();
            _db.DbChanged += Load;
        }

        public ObservableCollection<ParameterGroup> Groups
        {
            get => _groups;
            set => Set(ref _groups, value);
        }

        /// <summary>
        /// Built anew on each read from Groups, so it reflects the current selection; it only
        /// refreshes in the view when SelectedGroup or Load raises its change notice.
        /// </summary>
        public ObservableCollection<ParameterGroup> ChildGroups => 
                new ObservableCollection<ParameterGroup>(Groups.Where(g => !g.Equals(SelectedGroup)));
        

        public ParameterGroup SelectedGroup
        {
            get => _selectedGroup;
            set
            {
                if (Equals(value, _selectedGroup)) return;
                _selectedGroup = value;
                NotifyOfPropertyChange(() => SelectedGroup);
                NotifyOfPropertyChange(() => ChildGroups);
            }
        }

        private void Load()
        {
            Groups = _db.ParameterGroups.Local.ToObservableCollection();
            NotifyOfPropertyChange(() => ChildGroups);
        }
    }
}
