/*
 * Completes every step at once with success, so a capture using it issues no drive commands and
 * waits for nothing.
 */
using System.Threading.Tasks;

namespace QuataTix.Models.BusinessLogic.Oscillography.Triggers
{
    public class EmptyTrigger : ExecutableTrigger
    {
        public override Task<bool> Prepare()
        {
            return Task.FromResult(true);
        }

        public override Task<bool> Fire()
        {
            return Task.FromResult(true);
        }

        public override Task<bool> CleanUp()
        {
            return Task.FromResult(true);
        }
    }
}
