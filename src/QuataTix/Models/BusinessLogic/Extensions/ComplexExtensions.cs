/*
 * Scales complex arrays by their own length and extracts each element's phase in radians.
 */
using System.Linq;
using System.Numerics;

namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class ComplexExtensions
    {
        /// <summary>
        /// Divides in place and returns the same array, so the caller's array changes; with length
        /// 4, 8+4i becomes 2+1i.
        /// </summary>
        public static Complex[] Normalize(this Complex[] numbers)
        {
            var length = numbers.Length;

            for (var i = 0; i < length; ++i)
                numbers[i] /= length;

            return numbers;
        }

        public static double[] GetPhase(this Complex[] numbers) => numbers.Select(i => i.Phase).ToArray();
    }
}
