/*
 * Exposes the context's locally loaded motors as a bindable collection and rebuilds it whenever
 * the context raises DbChanged, keeping a bound view in step with database reloads.
 */
using System.Collections.ObjectModel;
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;

namespace QuataTix.ViewModels.Workspace.Settings
{
	internal class MotorManagementViewModel : LocalizedScreen
	{
		private readonly IDatabaseContext _db;
		private ObservableCollection<Motor> _motors;

		public MotorManagementViewModel(IDatabaseContext db)
		{
			_db = db;
			Motors = db.Motors.Local.ToObservableCollection();

			_db.DbChanged += () =>
			{
				Motors = _db.Motors.Local.ToObservableCollection();
			};
		}

		public ObservableCollection<Motor> Motors
		{
			get => _motors;
			set => Set(ref _motors, value);
		}
	}
}
