/*
 * Shows the units from the database context's local cache. The Units collection is built at
 * construction and replaced with a new one on every DbChanged, with Set raising the change notice.
 */
using System.Collections.ObjectModel;
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;

namespace QuataTix.ViewModels.Workspace.Settings
{
    public sealed class UnitsSettingsViewModel : LocalizedScreen
    {
        private readonly IDatabaseContext _db;
        private ObservableCollection<Unit> _units;

        public UnitsSettingsViewModel(IDatabaseContext db)
        {
            _db = db;
            Units = _db.Units.Local.ToObservableCollection();

            _db.DbChanged += () =>
            {
                Units = _db.Units.Local.ToObservableCollection();
            };
        }

        public ObservableCollection<Unit> Units
        {
            get => _units;
            set => Set(ref _units, value);
        }
    }
}
