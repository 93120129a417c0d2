/*
 * Shows the signal groups from the database context's local cache. Groups is replaced with a new
 * collection at construction and on every DbChanged, and bound views rebind through the change
 * notice from Set.
 */
using System.Collections.ObjectModel;
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;

namespace QuataTix.ViewModels.Workspace.Settings
{
    public class SignalGroupsSettingsViewModel : LocalizedScreen
    {
        private readonly IDatabaseContext _db;

        private ObservableCollection<SignalGroup> _groups;

        public SignalGroupsSettingsViewModel(IDatabaseContext db)
        {
            _db = db;
            Groups = db.SignalGroups.Local.ToObservableCollection();
            
            _db.DbChanged += () =>
            {
                Groups = _db.SignalGroups.Local.ToObservableCollection();
            };
        }

        public ObservableCollection<SignalGroup> Groups
        {
            get => _groups;
            set => Set(ref _groups, value);
        }
    }
}
