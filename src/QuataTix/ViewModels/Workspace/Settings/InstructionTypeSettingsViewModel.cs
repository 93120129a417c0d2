/*
 * Exposes the context's locally loaded instruction types as a bindable collection and rebuilds it
 * whenever the context raises DbChanged.
 */
using System.Collections.ObjectModel;
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;

namespace QuataTix.ViewModels.Workspace.Settings
{
	internal class InstructionTypeSettingsViewModel : LocalizedScreen
	{
		private readonly IDatabaseContext _db;
		private ObservableCollection<InstructionType> _instructionTypes;

		public InstructionTypeSettingsViewModel(IDatabaseContext db)
		{
			_db = db;
			InstructionTypes = db.InstructionTypes.Local.ToObservableCollection();

			// The whole collection is replaced rather than edited, so bindings pick up the new
			// instance through the property's change notification.
			_db.DbChanged += () =>
			{
				InstructionTypes = _db.InstructionTypes.Local.ToObservableCollection();
			};
		}

		public ObservableCollection<InstructionType> InstructionTypes
		{
			get => _instructionTypes;
			set => Set(ref _instructionTypes, value);
		}
	}
}
