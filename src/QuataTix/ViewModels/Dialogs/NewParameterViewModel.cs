/*
 * Collects a new parameter with its description, then adds both to the database context and
 * returns true, or returns false on cancel. The update conditions, parameter groups and units
 * offered for selection are built in the constructor from the context's locally loaded entities.
 */
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;
using System;
using System.Collections.ObjectModel;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Dialogs
{
    internal sealed class NewParameterViewModel : DialogViewModel<bool>
    {
        private readonly IDatabaseContext _db;

        private ObservableCollection<UpdateCondition> _updateConditions;
        private ObservableCollection<ParameterGroup> _groups;

        private Parameter _newParameter;
        private Description _newDescription;

        private ObservableCollection<Unit> _units;

        public NewParameterViewModel(ref IDatabaseContext db)
        {
            _db = db;
            _newParameter = new Parameter();
            _newDescription = new Description();
            UpdateConditions = db.UpdateConditions.Local.ToObservableCollection();
            Groups = db.ParameterGroups.Local.ToObservableCollection();
            Units = db.Units.Local.ToObservableCollection();
            DisplayName = LocExtension.GetLocalizedValue<string>("NewParameterDialog_Title");
        }

        /// <summary>
        /// The description is linked to the parameter before both are added, and no field is
        /// checked first. Close(true) runs only if both adds succeed; otherwise the error and stack
        /// trace are shown and the dialog stays open without a result.
        /// </summary>
        public void Add()
        {
            try
            {
                NewParameter.Description = NewDescription;
                _db.Descriptions.Add(NewDescription);
                _db.Parameters.Add(NewParameter);
                Close(true);
            }
            catch (Exception e)
            {
                MessageBox.ShowError(e.Message + e.StackTrace);
            }
        }

        /// <summary>
        /// False tells the caller that nothing was added to the context.
        /// </summary>
        public void Cancel()
        {
            Close(false);
        }

        /// <summary>
        /// This is the bound entity whose fields the view edits directly; replacing it notifies the
        /// view through Set.
        /// </summary>
        public Parameter NewParameter
        {
            get => _newParameter;
            set => Set(ref _newParameter, value);
        }

        public Description NewDescription
        {
            get => _newDescription;
            set => Set(ref _newDescription, value);
        }

        public ObservableCollection<UpdateCondition> UpdateConditions
        {
            get => _updateConditions;
            set => Set(ref _updateConditions, value);
        }

        public ObservableCollection<ParameterGroup> Groups
        {
            get => _groups;
            set => Set(ref _groups, value);
        }

        public ObservableCollection<Unit> Units
        {
            get => _units;
            set => Set(ref _units, value);
        }
    }
}
