using System.Threading.Tasks;

namespace QuataTix.Models.BusinessLogic.Oscillography.Triggers
{
    /// <summary>
    /// Recording without a trigger (TRGTYP 0): the drive records at once, so no phase takes a
    /// drive action and each reports success.
    /// </summary>
    public partial class NoneTrigger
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
