/*
 * Drives motion only at the moment of firing. Prepare does nothing. Fire enables the servo, waits
 * 1 s and then starts motion, and CleanUp stops motion before disabling the servo. Each step is
 * true only if every drive command reports HasBeenExecuted.
 */
using System.Threading.Tasks;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Communication;
using Caliburn.Micro;

namespace QuataTix.Models.BusinessLogic.Oscillography.Triggers
{
    public class FunctionalGeneratorTrigger : ExecutableTrigger
    {
        /// <summary>
        /// Resolved once from the Caliburn.Micro IoC container when the trigger is constructed.
        /// </summary>
        private readonly IDrive _drive = IoC.Get<IDrive>();

        public override Task<bool> Prepare()
        {
            return Task.FromResult(true);
        }

        public override async Task<bool> Fire()
        {
            bool result = true;

            result &= _drive.EnableServoBySoftware() == CommandExecutionState.HasBeenExecuted;
            await Task.Delay(1000);
            result &= _drive.StartMotion() == CommandExecutionState.HasBeenExecuted;

            return result;
        }

        public override Task<bool> CleanUp()
        {
            bool result = true;
            
            result &= _drive.StopMotion() == CommandExecutionState.HasBeenExecuted;
            result &= _drive.DisableServoBySoftware() == CommandExecutionState.HasBeenExecuted;
            
            return Task.FromResult(result);
        }
    }
}
