/*
 * Every step completes immediately with success; this class issues no drive commands and adds no
 * delay.
 */
using System.Threading.Tasks;

namespace QuataTix.Models.BusinessLogic.Oscillography.Triggers
{
    public class RisingEdgeTrigger : ExecutableTrigger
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
