/*
 * Lets the user pick one instruction type from a supplied list and returns it as the dialog
 * result. Both bound properties raise change notifications through Set, and the dialog ends only
 * through Confirm or Cancel.
 */
using QuataTix.Models.POCO;
using System.Collections.Generic;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Dialogs
{
    public sealed class InstructionSettingsViewModel : DialogViewModel<InstructionType>
    {
        private List<InstructionType> _instructionTypes;
        private InstructionType _selectedInstructionType;

        public InstructionSettingsViewModel(List<InstructionType> instructions)
        {
            DisplayName = LocExtension.GetLocalizedValue<string>("InstrictionsDialog_Title");
            InstructionTypes = instructions;
        }

        public List<InstructionType> InstructionTypes
        {
            get => _instructionTypes;
            set => Set(ref _instructionTypes, value);
        }

        public InstructionType SelectedInstructionType
        {
            get => _selectedInstructionType;
            set => Set(ref _selectedInstructionType, value);
        }

        /// <summary>
        /// Without a selection nothing happens and the dialog stays open.
        /// </summary>
        public void Confirm()
        {
            if (SelectedInstructionType != null)
                Close(SelectedInstructionType);
        }

        /// <summary>
        /// A null result marks a cancel for the caller.
        /// </summary>
        public void Cancel()
        {
            Close(null);
        }
    }
}
