/*
 * Collects a new status with its description and a group choice taken from the context's locally
 * loaded status groups, then adds both to the database context. The base class gives no result, so
 * for callers Add and Cancel close the dialog the same way.
 */
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;
using System;
using System.Collections.ObjectModel;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Dialogs
{
    internal sealed class NewStatusViewModel : DialogViewModel
    {
        private readonly IDatabaseContext _db;

        private ObservableCollection<StatusGroup> _groups;
        private Status _newStatus;
        private Description _newDescription;

        public NewStatusViewModel(IDatabaseContext db)
        {
            _db = db;
            _newStatus = new Status();
            _newDescription = new Description();
            Groups = db.StatusGroups.Local.ToObservableCollection();
            DisplayName = LocExtension.GetLocalizedValue<string>("NewStatusDialog_Title");
        }

        /// <summary>
        /// The description is linked before both adds. On an exception the error is shown and the
        /// dialog stays open.
        /// </summary>
        public void Add()
        {
            try
            {
                NewStatus.Description = NewDescription;
                _db.Descriptions.Add(NewDescription);
                _db.Statuses.Add(NewStatus);
                Close();
            }
            catch (Exception e)
            {
                MessageBox.ShowError(e.Message + e.StackTrace);
            }
        }

        /// <summary>
        /// Closes without touching the context.
        /// </summary>
        public void Cancel()
        {
            Close();
        }

        public Status NewStatus
        {
            get => _newStatus;
            set => Set(ref _newStatus, value);
        }

        public Description NewDescription
        {
            get => _newDescription;
            set => Set(ref _newDescription, value);
        }

        /// <summary>
        /// These are the status group choices, set at construction.
        /// </summary>
        public ObservableCollection<StatusGroup> Groups
        {
            get => _groups;
            set => Set(ref _groups, value);
        }
    }
}
