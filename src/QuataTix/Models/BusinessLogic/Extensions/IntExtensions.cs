namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class IntExtensions
    {
        /// <summary>
        /// The largest power of two not above the value: 5000 gives 4096. Values below 1 give 0.
        /// </summary>
        public static int FloorToPowerOfTwo(this int value) => value < 1 ? 0 : 1 << (31 - System.Numerics.BitOperations.LeadingZeroCount((uint)value));
    }
}
