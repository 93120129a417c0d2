/*
 * Exposes the context's locally loaded drive types as a bindable collection and replaces it with a
 * fresh one on every DbChanged, so views bound to DriveTypes follow database reloads.
 */
using System.Collections.ObjectModel;
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;

namespace QuataTix.ViewModels.Workspace.Settings
{
	internal class DriveTypeManagementViewModel : LocalizedScreen
	{
		private readonly IDatabaseContext _db;
		private ObservableCollection<DriveType> _driveTypes;

		public DriveTypeManagementViewModel(IDatabaseContext db)
		{
			_db = db;
			DriveTypes = db.DriveTypes.Local.ToObservableCollection();

			// Assigning through the property lets Set announce the new collection instance to
			// bindings.
			_db.DbChanged += () =>
			{
				DriveTypes = _db.DriveTypes.Local.ToObservableCollection();
			};
		}

		public ObservableCollection<DriveType> DriveTypes
		{
			get => _driveTypes;
			set => Set(ref _driveTypes, value);
		}
	}
}
