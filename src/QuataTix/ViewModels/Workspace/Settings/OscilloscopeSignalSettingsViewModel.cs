/*
 * Loads oscilloscope signals together with the context's units and signal groups into three
 * bindable collections. Load refills all three at construction and again on every DbChanged, and
 * AddNewSignal opens the dialog for creating a new signal.
 */
using System.Collections.ObjectModel;
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.ViewModels.Workspace.Settings
{
	internal class OscilloscopeSignalSettingsViewModel : LocalizedScreen
	{
		private readonly IDatabaseContext _db;
		private ObservableCollection<OscilloscopeSignal> _signals;

		private readonly IDialogManager _dialogManager;
		private ObservableCollection<Unit> _units;
		private ObservableCollection<SignalGroup> _groups;

		public OscilloscopeSignalSettingsViewModel(IDatabaseContext db, IDialogManager dialogManager)
		{
			_dialogManager = dialogManager;
			_db = db;
			Load();

			_db.DbChanged += Load;
		}

		public ObservableCollection<OscilloscopeSignal> Signals
		{
			get => _signals;
			set => Set(ref _signals, value);
		}

		public ObservableCollection<Unit> Units
		{
			get => _units;
			set => Set(ref _units, value);
		}

		public ObservableCollection<SignalGroup> Groups
		{
			get => _groups;
			set => Set(ref _groups, value);
		}

		/// <summary>
		/// Each call replaces all three collections, so every binding receives a new instance
		/// through Set even if only one table changed.
		/// </summary>
		private void Load()
		{
			Signals = _db.OscilloscopeSignals.Local.ToObservableCollection();
			Units = _db.Units.Local.ToObservableCollection();
			Groups = _db.SignalGroups.Local.ToObservableCollection();
		}

		/// <summary>
		/// Returns once the dialog is shown and ignores its result; in this class the list is
		/// refreshed only when the context raises DbChanged.
		/// </summary>
		public void AddNewSignal()
		{
			_dialogManager.ShowDialog(new NewOscilloscopeSignalViewModel(_db));
		}
	}
}
