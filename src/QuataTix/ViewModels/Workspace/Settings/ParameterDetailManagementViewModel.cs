/*
 * Exposes the context's locally loaded parameter details as a bindable collection and replaces it
 * with a fresh one whenever the context raises DbChanged.
 */
using System.Collections.ObjectModel;
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;

namespace QuataTix.ViewModels.Workspace.Settings
{
	public class ParameterDetailManagementViewModel : LocalizedScreen
	{
		private readonly IDatabaseContext _db;
		private ObservableCollection<Detail> _details;

		public ParameterDetailManagementViewModel(IDatabaseContext database)
		{
			_db = database;
			Details = _db.Details.Local.ToObservableCollection();

			// The handler reads through _db, the same context passed in, so each reload reflects
			// its current local view.
			_db.DbChanged += () =>
			{
				Details = _db.Details.Local.ToObservableCollection();
			};
		}

		public ObservableCollection<Detail> Details
		{
			get => _details;
			set => Set(ref _details, value);
		}
	}
}
