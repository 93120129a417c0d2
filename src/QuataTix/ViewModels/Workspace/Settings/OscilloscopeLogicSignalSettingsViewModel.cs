/*
 * Lists logic oscilloscope signals ordered by IndexBS through IndexBSComparer, rebuilds that list
 * on every DbChanged, and opens a dialog for adding a signal. The constructor subscribes Load
 * before its first direct call, so the initial load and later reloads produce the same ordering.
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
	internal class OscilloscopeLogicSignalSettingsViewModel : LocalizedScreen
	{
		private readonly IDialogManager _dialogManager;
		private readonly IDatabaseContext _db;
		private ObservableCollection<LogicOscilloscopeSignal> _logicSignals;

		public OscilloscopeLogicSignalSettingsViewModel(IDatabaseContext db, IDialogManager dialogManager)
		{
			_dialogManager = dialogManager;
			_db = db;
			_db.DbChanged += Load;

			Load();
		}

		public ObservableCollection<LogicOscilloscopeSignal> LogicSignals
		{
			get => _logicSignals;
			set => Set(ref _logicSignals, value);
		}


		public void Load()
		{
			// The sort is done on the local entities and copied into a new collection, so the
			// displayed order does not track later changes to the local view until the next Load.
			LogicSignals = new ObservableCollection<LogicOscilloscopeSignal>(_db.LogicOscilloscopeSignals.Local.OrderBy(l => l.IndexBS, new IndexBSComparer()).ToList());
		}

		/// <summary>
		/// The dialog's boolean result gates the refresh: on true the list is rebuilt with the same
		/// ordering as Load, on false it is left as it was.
		/// </summary>
		public async void AddNewSignal()
		{
			var result = await _dialogManager.ShowDialog(new NewOscilloscopeLogicSignalViewModel(_db));
			if (result)
			{
				LogicSignals = new ObservableCollection<LogicOscilloscopeSignal>(_db.LogicOscilloscopeSignals.Local.OrderBy(l => l.IndexBS, new IndexBSComparer()).ToList());
			}
		}
	}
}
