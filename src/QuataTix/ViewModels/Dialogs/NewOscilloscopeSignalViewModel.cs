/*
 * Collects a new oscilloscope signal with its description and adds both entities to the database
 * context. The class derives from the base without a result, so Add and Cancel end the dialog in
 * the same way and the caller cannot tell them apart from the task.
 */
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;
using System;
using System.Collections.ObjectModel;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Dialogs
{
    internal sealed class NewOscilloscopeSignalViewModel : DialogViewModel
    {
        private readonly IDatabaseContext _db;

        private OscilloscopeSignal _newSignal;
        private Description _newDescription;

        private ObservableCollection<Unit> _units;
        private ObservableCollection<SignalGroup> _groups;

        public NewOscilloscopeSignalViewModel(IDatabaseContext db)
        {
            _db = db;
            _newSignal = new OscilloscopeSignal();
            _newDescription = new Description();
            // The unit and group choices come from the context's locally loaded entities.
            Units = db.Units.Local.ToObservableCollection();
            Groups = db.SignalGroups.Local.ToObservableCollection();
            DisplayName = LocExtension.GetLocalizedValue<string>("NewSignalDialog_Title");
        }

        public OscilloscopeSignal NewSignal
        {
            get => _newSignal;
            set => Set(ref _newSignal, value);
        }

        public Description NewDescription
        {
            get => _newDescription;
            set => Set(ref _newDescription, value);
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
        /// No input is checked. The description is attached before both adds, and a failure keeps
        /// the dialog open after the error is shown.
        /// </summary>
        public void Add()
        {
            try
            {
                NewSignal.Description = NewDescription;
                _db.Descriptions.Add(NewDescription);
                _db.OscilloscopeSignals.Add(NewSignal);
                Close();
            }
            catch (Exception e)
            {
                MessageBox.ShowError(e.Message + e.StackTrace);
            }
        }

        /// <summary>
        /// Leaves the context untouched.
        /// </summary>
        public void Cancel()
        {
            Close();
        }
    }
}
