/*
 * Shows motors and drive types from the database context, preselects the ones the connected drive
 * currently uses, and returns the chosen pair as a DriveConfiguration, or null on cancel.
 */
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Dialogs
{
    public sealed class MotorAndDriveConfigurationViewModel : DialogViewModel<DriveConfiguration>
    {

        public MotorAndDriveConfigurationViewModel(IDatabaseContext db, IDrive drive)
            : base()
        {
            DisplayName = LocExtension.GetLocalizedValue<string>("DriveConfigDialog_Title");
            Motor currentMotor = ConfigurationManager.GetCurrentMotorType(drive, db);
            DriveType currentDriveType = ConfigurationManager.GetCurrentDriveType(drive, db);
            // Hidden motors are left out, except the one the drive currently uses, so a hidden
            // current motor still appears in the list and can stay selected.
            Motors = db.Motors.Local.Where(m => m.IsVisible || m.Equals(currentMotor)).ToList();
            DriveTypes = db.DriveTypes.Local.ToObservableCollection();
            SelectedDriveType = currentDriveType;
            SelectedMotor = currentMotor;
        }

        public List<Motor> Motors { get; set; }

        public ObservableCollection<DriveType> DriveTypes { get; set; }

        public Motor SelectedMotor { get; set; }

        public DriveType SelectedDriveType { get; set; }

        /// <summary>
        /// Either selection may still be null here; nothing is checked before closing.
        /// </summary>
        public void Set()
        {
            Close(new DriveConfiguration(SelectedDriveType, SelectedMotor));
        }
        public void Cancel()
        {
            Close(null);
        }
    }
}
