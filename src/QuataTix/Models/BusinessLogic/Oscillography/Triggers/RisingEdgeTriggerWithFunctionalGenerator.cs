/*
 * Prepare succeeds at once. Fire enables the servo, waits 1 s and then starts motion. CleanUp
 * stops motion and then disables the servo, the reverse order of Fire.
 */
using System.Threading.Tasks;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using Caliburn.Micro;

namespace QuataTix.Models.BusinessLogic.Oscillography.Triggers
{
    public class RisingEdgeTriggerWithFunctionalGenerator : ExecutableTrigger
    {
        private readonly IDrive _drive = IoC.Get<IDrive>();

        public override Task<bool> Prepare()
        {
            return Task.FromResult(true);
        }

        public override async Task<bool> Fire()
        {
            bool result = true;

            // &= does not short-circuit, so StartMotion is still sent after a failed enable, and
            // Fire then returns false.
            result &= _drive.EnableServoBySoftware() == Communication.CommandExecutionState.HasBeenExecuted;
            await Task.Delay(1000);
            result &= _drive.StartMotion() == Communication.CommandExecutionState.HasBeenExecuted;

            return result;
        }

        public override Task<bool> CleanUp()
        {
            bool result = true;
            
            result &= _drive.StopMotion() == Communication.CommandExecutionState.HasBeenExecuted;
            result &= _drive.DisableServoBySoftware() == Communication.CommandExecutionState.HasBeenExecuted;
            
            return Task.FromResult(result);
        }
    }
}
