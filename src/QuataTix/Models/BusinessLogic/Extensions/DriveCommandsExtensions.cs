/*
 * Gives each drive command a named extension method on IDrive. Each one forwards a single Command
 * value, with any argument bytes, to ExecuteCommand and returns that call's CommandExecutionState,
 * so callers see the same result type for every command.
 */
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Core;

namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class DriveCommandsExtensions
    {
        public static CommandExecutionState StartMotion(this IDrive drive) => drive.ExecuteCommand(Command.Start);

        public static CommandExecutionState StopMotion(this IDrive drive) => drive.ExecuteCommand(Command.Stop);

        public static CommandExecutionState SetReferencePointPosition(this IDrive drive) => drive.ExecuteCommand(Command.Setpr);

        /// <summary>
        /// mdfrq, mdtyp1 and mdtyp2 follow the command as arguments in that order, and each
        /// defaults to 0x00.
        /// </summary>
        public static CommandExecutionState StartMonitoring(this IDrive drive, byte mdfrq = 0x00, byte mdtyp1 = 0x00, byte mdtyp2 = 0x00) => drive.ExecuteCommand(Command.Startmnt, mdfrq, mdtyp1, mdtyp2);

        public static CommandExecutionState StopMonitoring(this IDrive drive) => drive.ExecuteCommand(Command.Stopmnt);

        /// <summary>
        /// The prog bytes go on unchanged as the command's arguments; when none are given, prog is
        /// an empty array.
        /// </summary>
        public static CommandExecutionState SaveParametersToDefaultArea(this IDrive drive, params byte[] prog) => drive.ExecuteCommand(Command.Savedft, prog);

        public static CommandExecutionState LoadParametersFromDefaultArea(this IDrive drive) => drive.ExecuteCommand(Command.Loaddft);

        public static CommandExecutionState ResetServo(this IDrive drive) => drive.ExecuteCommand(Command.Reset);

        public static CommandExecutionState CalculateCommandGenerator(this IDrive drive) => drive.ExecuteCommand(Command.Calccg);

        public static CommandExecutionState CalculateConfigurableParameters(this IDrive drive) => drive.ExecuteCommand(Command.Calcpara);

        public static CommandExecutionState EnableServoBySoftware(this IDrive drive) => drive.ExecuteCommand(Command.Enable);

        public static CommandExecutionState DisableServoBySoftware(this IDrive drive) => drive.ExecuteCommand(Command.Disable);

        /// <summary>
        /// Sends Save with no arguments, a separate command from the Savedft that
        /// SaveParametersToDefaultArea sends.
        /// </summary>
        public static CommandExecutionState SaveToEEPROM(this IDrive drive) => drive.ExecuteCommand(Command.Save);
    }
}
