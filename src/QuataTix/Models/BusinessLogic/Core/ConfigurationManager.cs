/*
 * Writes a chosen drive type and motor into a connected drive's parameters, and rebuilds the
 * current drive type and motor from those parameters. SetConfiguration runs on a background task:
 * it writes the drive-type static parameters, then the motor static parameters, then runs the
 * calculation and hands its result to FullUpdateCalculatedParameters. The calculation hands its
 * result to a continuator. FullUpdateCalculatedParameters sets limits and then writes values.
 * LimitedUpdateCalculatedParameters only refreshes limits. GetCurrentDriveType and
 * GetCurrentMotorType look the DT or MT parameter value up in the database's Local collection; if
 * there is no match, they build an unnamed entry by reflection from the drive's parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Communication.Messages;
using QuataTix.Models.BusinessLogic.Communication.Messages.Echo;
using QuataTix.Models.BusinessLogic.Communication.Messages.Request;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Helpers;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Dialogs;
using WPFLocalizeExtension.Extensions;
using static QuataTix.Infrastructure.MessageBox;

namespace QuataTix.Models.BusinessLogic.Core
{
    public static class ConfigurationManager
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger("ConfigurationManager");

        /// <summary>
        /// Extension on IDrive. The progress dialog opens before the task starts and is closed
        /// inside it, unless silentMode is set. Every exception is caught inside the task, so the
        /// returned task completes normally; the error is shown in an error box and logged instead.
        /// </summary>
        public static Task SetConfiguration(this IDrive drive, IDialogManager dialogManager, IDatabaseContext db, DriveConfiguration config, bool silentMode = false)
        {
            if (config == null) return null!;
            if (!silentMode)
                dialogManager.ShowProgressDialog(
                    LocExtension.GetLocalizedValue<string>("Progress_SetConfigTitle"), LocExtension.GetLocalizedValue<string>("Progress_SetConfig"));
            return Task.Run(() =>
            {
                Logger.Trace("Starting the configuration setup: " + config.DriveType.GetInvariantName() + " - " + config.Motor.GetInvariantName());
                try
                {
                    // Order matters: the static parameters are written into drive.Parameters
                    // first, so CalculateParameters reads the new drive type and motor values.
                    UpdateDriveType(drive, config.DriveType);
                    UpdateMotor(drive, config.Motor);
                    CalculateParameters(drive, db, FullUpdateCalculatedParameters);
                    // The success message names the type and motor read back from the drive after
                    // the update, not the ones in config.
                    if(!silentMode)
                        dialogManager.CloseProgressDialog(
                            LocExtension.GetLocalizedValue<string>("Box_ConfigurationSettedTitle"),
                            string.Format(LocExtension.GetLocalizedValue<string>("Box_ConfigurationSetted"), drive.DriveType.GetInvariantName(), drive.Motor.GetInvariantName()));
                    Logger.Info("Configuration changed: " + drive.DriveType.GetInvariantName() + " - " + drive.Motor.GetInvariantName());
                }
                catch (Exception ex)
                {
                    // On failure the progress dialog is closed without its completion message
                    // before the error box appears.
                    if(!silentMode)
                        dialogManager.CloseProgressDialogImmediately();
                    ShowError(
                        string.Format(LocExtension.GetLocalizedValue<string>("Box_Error_ConfigurationUpdateFail"),
                        ex.Message, ex.StackTrace));
                    Logger.Error(ex);
                }
            });
        }

        /// <summary>
        /// The dictionary is keyed by the number in IndexBS with 'p' trimmed from both ends, so
        /// "p12" gives key 12. A non-numeric index makes Convert.ToInt32 throw, and two parameters
        /// with the same number make Add throw. The continuator runs only when CalculationHelper
        /// returns a non-null list.
        /// </summary>
        public static void CalculateParameters(IDrive drive, IDatabaseContext db, Action<IDrive, List<ParameterBase>> continuator)
        {
            var parameters = new Dictionary<int, ParameterBase>();
            foreach (var p in drive.Parameters)
                parameters.Add(Convert.ToInt32(p.IndexBS.Trim('p')), p.BaseClone());
            var calculatedParameters = CalculationHelper.Execute(parameters);
            if (calculatedParameters != null) continuator.Invoke(drive, calculatedParameters);
        }

        /// <summary>
        /// Monitoring stays suspended for the whole write-back, and resumes even when it fails.
        /// </summary>
        public static void FullUpdateCalculatedParameters(IDrive drive, List<ParameterBase> calculatedParameters)
        {
            drive.SuspendMonitoring();
            try
            {
                Logger.Trace("Set parameters limitations for: " + drive.DriveType.GetInvariantName() + " - " + drive.Motor.GetInvariantName());
                foreach (var calculated in calculatedParameters)
                {
                    // First throws if no drive parameter has the calculated Id, and that aborts
                    // the whole update.
                    var parameter = drive.Parameters.First(p => p.Id == calculated.Id);
                    // Limits for every calculated parameter are set before any value is written in
                    // the second loop.
                    parameter.MinValue = calculated.GetRoundedDecimal(calculated.MinValue);
                    parameter.MaxValue = calculated.GetRoundedDecimal(calculated.MaxValue);
                }

                Logger.Trace("Preparation to set calculated parameters values");
                // The configurable parameters are recalculated and then read back from the device,
                // so the comparison below uses the device's own values.
                drive.CalculateConfigurableParameters();
                drive.SyncParameters(Direction.FromDevice);

                Logger.Trace("Setting calculated parameters values for: " + drive.DriveType.GetInvariantName() + " - " + drive.Motor.GetInvariantName());
                foreach (var calculated in calculatedParameters)
                {
                    var parameter = drive.Parameters.First(p => p.Id == calculated.Id);
                    // A mismatch is only logged. The calculated value is still assigned and
                    // written to the device.
                    if (parameter.Value != calculated.GetRoundedValue()) Logger.Warn("Calculated value of the parameter {0} to be {1} {2}, but the calculated value by the converter is {3} {2}", 
                            parameter.IndexBS, calculated.GetRoundedValue().ToInvariantString(), parameter.Unit.NameEng, parameter.Value.ToInvariantString());
                    parameter.Value = calculated.GetRoundedValue();
                    // Each parameter is written to the device one at a time, in list order.
                    drive.SyncParameter(parameter, Direction.ToDevice);
                }
            }
            finally
            {
                drive.ResumeMonitoring();
            }
        }

        /// <summary>
        /// Sets limits without writing values, and calls CheckModified on each parameter. Because
        /// the try wraps the whole loop, the first exception (for example, an Id missing from
        /// drive.Parameters) stops the remaining parameters and is only logged as a warning.
        /// </summary>
        public static void LimitedUpdateCalculatedParameters(IDrive drive, IEnumerable<ParameterBase> calculatedParameters)
        {
            try
            {
                foreach (var calculated in calculatedParameters)
                {
                    var parameter = drive.Parameters.First(p => p.Id == calculated.Id);
                    parameter.MinValue = calculated.GetRoundedDecimal(calculated.MinValue);
                    parameter.MaxValue = calculated.GetRoundedDecimal(calculated.MaxValue);
                    drive.CheckModified(parameter);
                }
                Logger.Trace("Parameters limitations were calculated for: " + drive.DriveType.GetInvariantName() + " - " + drive.Motor.GetInvariantName());
            }
            catch (Exception exception)
            {
                Logger.Warn("Could not update Parameters limitations " + exception.Message + " " + exception.StackTrace);
            }
        }

        private static void UpdateStaticParameter(IDrive drive, object type, string abbreviation)
        {
            var parameter = drive.GetParameter(abbreviation);
            
            // The value comes from the indexer of the Motor or DriveType using the abbreviation.
            // If type is neither, the value is left unchanged but is still written to the device.
            if (type is Motor m) parameter.Value = m[abbreviation];
            else if (type is DriveType d) parameter.Value = d[abbreviation];
            
            drive.SyncParameter(parameter, Direction.ToDevice);
            
        }

        private static IEnumerable<string?> GetMotorParametersAbbreviations()
        {
            // "Item" is the property name C# gives the indexer. Every other public property name
            // except those listed is treated as a parameter abbreviation.
            return typeof(Motor).GetProperties().Select(p => p.Name).Where(s => s != "Item" && s != "Type" && s != "IsVisible" && s != "Id");
        }

        private static IEnumerable<string?> GetDriveTypeParametersAbbreviations()
        {
            // Same as the motor list, except that IsVisible is not excluded here.
            return typeof(DriveType).GetProperties().Select(p => p.Name).Where(s => s != "Item" && s != "Type" && s != "Id");
        }

        private static void UpdateMotor(IDrive drive, object m)
        {
            Logger.Trace("Set motor static parameters");
            foreach(var abbreviation in GetMotorParametersAbbreviations())
                UpdateStaticParameter(drive, m, abbreviation);
        }

        private static void UpdateDriveType(IDrive drive, object dt)
        {
            Logger.Trace("Set converter static parameters");
            foreach (var abbreviation in GetDriveTypeParametersAbbreviations())
                UpdateStaticParameter(drive, dt, abbreviation);
        }

        public static DriveType GetCurrentDriveType(IDrive drive, IDatabaseContext db)
        {
            var dtValue = drive.GetParameter("DT").Value;
            // Searches only the Local collection, so only drive types already loaded into the
            // context can match.
            var res = db.DriveTypes.Local.FirstOrDefault(dt => dt.DT == dtValue);
            if (res != null) return res;
            res = new DriveType();
            // Fallback: each property named by an abbreviation is filled from the drive parameter
            // of the same name. DT is converted to int. A name with no matching property is
            // skipped by the ?. operator.
            foreach (var abbreviation in GetDriveTypeParametersAbbreviations())
            {
                var value = drive.GetParameter(abbreviation).Value;
                if(abbreviation == "DT")
                    typeof(DriveType).GetProperty(abbreviation)?.SetValue(res, Convert.ToInt32(value));
                else
                    typeof(DriveType).GetProperty(abbreviation)?.SetValue(res, value);

            }
            res.Id = 65536;
            // Type becomes an empty string if the localized value is null.
            res.Type = LocExtension.GetLocalizedValue<string>("Drive_UnknownСonverter") ?? string.Empty;
            return res;
        }

        public static Motor GetCurrentMotorType(IDrive drive, IDatabaseContext db)
        {
            var mtValue = drive.GetParameter("MT").Value;
            // Mirrors GetCurrentDriveType: a match on MT in the Local collection wins, otherwise
            // an entry is built from the drive parameters.
            var res = db.Motors.Local.FirstOrDefault(m => m.MT == mtValue);
            if (res != null) return res;
            res = new Motor();
            foreach (var abbreviation in GetMotorParametersAbbreviations())
            {
                var value = drive.GetParameter(abbreviation).Value;
                if (abbreviation == "MT")
                    typeof(Motor).GetProperty(abbreviation)?.SetValue(res, Convert.ToInt32(value));
                else
                    typeof(Motor).GetProperty(abbreviation)?.SetValue(res, value);

            }


            res.Id = 65536;
            res.Type = LocExtension.GetLocalizedValue<string>("Drive_UnknownMotor") ?? string.Empty;
            return res;
        }
    }
}
