/*
 * Shows the status groups from the database context's local cache. Groups is built at construction
 * and rebuilt as a new collection whenever the context raises DbChanged, and Set notifies bound
 * views of the swap.
 */
using System.Collections.ObjectModel;
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.ViewModels.Workspace.Settings
{
    internal sealed class StatusGroupManagementViewModel : LocalizedScreen
    {
        private readonly IDatabaseContext _db;

        private ObservableCollection<StatusGroup> _groups;

        public StatusGroupManagementViewModel(IDatabaseContext db)
        {
            _db = db;
            Groups = db.StatusGroups.Local.ToObservableCollection();

            _db.DbChanged += () =>
            {
                Groups = _db.StatusGroups.Local.ToObservableCollection();
            };
        }

        public ObservableCollection<StatusGroup> Groups
        {
            get => _groups;
            set => Set(ref _groups, value);
        }
    }
}
