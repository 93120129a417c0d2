/*
 * Motion shapes with explicit values; None is zero, the enum default.
 */
namespace QuataTix.Models.BusinessLogic.Core
{
    public enum FGMotionType
    {
        None = 0,
        Const = 1,
        Pulse = 2,
        Sine = 3,
        Chirp = 4
    }
}
