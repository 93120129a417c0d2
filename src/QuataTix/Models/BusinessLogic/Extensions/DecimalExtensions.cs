/*
 * Formats decimals independently of culture, rounding half away from zero to the given places (10
 * by default) and printing no trailing zeros, so 1.25m at one place gives "1.3" and 3.00m gives
 * "3".
 */
using System;
using System.Globalization;

namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class DecimalExtensions
    {
        public static string ToInvariantString(this decimal value) => value.ToInvariantString(10);

        public static string ToInvariantString(this decimal value, int decimals)
        {
            return System.Math
                .Round(value, decimals, MidpointRounding.AwayFromZero)
                .ToString("0.#############################", CultureInfo.InvariantCulture);
        }
    }
}
