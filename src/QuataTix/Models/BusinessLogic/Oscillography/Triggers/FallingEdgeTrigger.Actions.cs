using System.Threading.Tasks;

namespace QuataTix.Models.BusinessLogic.Oscillography.Triggers
{
    /// <summary>
    /// The falling-edge counterpart of RisingEdgeTrigger: the recorder waits for the input's own
    /// edge, so no phase takes a drive action and each reports success.
    /// </summary>
    public partial class FallingEdgeTrigger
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
