using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.DTO;
using System.Collections.Generic;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Dialogs
{
    public sealed class DriveSelectionViewModel : DialogViewModel<SerialPortSettings>
    {
        private readonly IDialogManager _dialogManager;
        public DriveSelectionViewModel(List<DrivePort> driveList, IDialogManager dialogManager)
        {
            _dialogManager = dialogManager;
            Drives = driveList;
            DisplayName = LocExtension.GetLocalizedValue<string>("DriveSelectDialog_Title");
        }

        public List<DrivePort> Drives { get; set; }

        public DrivePort SelectedDrive { get; set; }

        /// <summary>
        /// Without a selected drive the dialog stays open. The settings built from its device id
        /// and protocol become the dialog result.
        /// </summary>
        public void Connect()
        {
            if (SelectedDrive == null) return;
            Close(Connector.InitializeSettings(SelectedDrive.DeviceId, SelectedDrive.Protocol));
        }

        /// <summary>
        /// A null result tells the awaiting caller that no drive was chosen.
        /// </summary>
        public void Cancel()
        {
            Close(null);
        }
    }
}
