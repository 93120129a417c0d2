namespace QuataTix.Models.BusinessLogic.Oscillography.Triggers
{
    public partial class FallingEdgeTrigger : ExecutableTrigger
    {
    }
}
