/*
 * Shows statuses and status groups from the database context's local cache and opens a dialog for
 * adding a status. Load fills both collections at construction, before the DbChanged handler is
 * hooked, and again on every DbChanged.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Dialogs;
using NLog;
using WPFLocalizeExtension.Engine;

namespace QuataTix.ViewModels.Workspace.Settings
{
    internal class StatusSettingsViewModel : LocalizedScreen
    {
        private readonly IDatabaseContext _db;
        private readonly IDialogManager _dialogManager;

        private ObservableCollection<Status> _statuses;
        private ObservableCollection<StatusGroup> _groups;

        public StatusSettingsViewModel(IDatabaseContext database, IDialogManager dialogManager)
        {
            _dialogManager = dialogManager;
            _db = database;

            Load();
            _db.DbChanged += Load;
        }

        private void Load()
        {
            Statuses = _db.Statuses.Local.ToObservableCollection();
            Groups = _db.StatusGroups.Local.ToObservableCollection();
        }

        public void AddNewStatus()
        {
            // The dialog's task is neither awaited nor read, so this returns at once. The lists
            // here change only when the context raises DbChanged and Load runs.
            _dialogManager.ShowDialog(new NewStatusViewModel(_db));
        }

        public ObservableCollection<Status> Statuses
        {
            get => _statuses;
            set => Set(ref _statuses, value);
        }

        public ObservableCollection<StatusGroup> Groups
        {
            get => _groups;
            set => Set(ref _groups, value);
        }
    }
}
