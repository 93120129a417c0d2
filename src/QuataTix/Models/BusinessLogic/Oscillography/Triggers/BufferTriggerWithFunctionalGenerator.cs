/*
 * Runs the drive around a buffered capture. Prepare enables the servo and starts motion, then
 * waits 2 s before reporting. Fire only waits another 2 s. CleanUp stops motion and then disables
 * the servo, the reverse of Prepare.
 */
using System.Threading.Tasks;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using Caliburn.Micro;

namespace QuataTix.Models.BusinessLogic.Oscillography.Triggers
{
    public class BufferTriggerWithFunctionalGenerator : ExecutableTrigger
    {
        private readonly IDrive _drive = IoC.Get<IDrive>();

        public override async Task<bool> Prepare()
        {
            bool result = true;

            // &= always evaluates its right side, so motion is commanded even when enabling
            // failed; the result is true only if both commands report HasBeenExecuted.
            result &= _drive.EnableServoBySoftware() == Communication.CommandExecutionState.HasBeenExecuted;
            result &= _drive.StartMotion() == Communication.CommandExecutionState.HasBeenExecuted;

            await Task.Delay(2000);
            
            return result;
        }

        public override async Task<bool> Fire()
        {
            await Task.Delay(2000);

            return true;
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
