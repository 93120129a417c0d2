using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class DoubleExtensions
    {
        public static string ToInvariantString(this double value) => value.ToInvariantString(10);

        /// <summary>
        /// Works like the decimal form, but decimals must be 0 to 15 or Math.Round throws.
        /// </summary>
        public static string ToInvariantString(this double value, int decimals)
        {
            return Math
                .Round(value, decimals, MidpointRounding.AwayFromZero)
                .ToString("0.#############################", CultureInfo.InvariantCulture);
        }

        public static Matrix<double> ToMatrix(this double value) => new[] { new[] { value } }.ToMatrix();

        public static byte[] ToBitArray(this double value)
        {
            // Convert.ToUInt16 rounds to the nearest even and throws outside 0 to 65535. The 16
            // results come least significant bit first on little-endian machines, so 5.0 gives
            // 1,0,1,0,…
            return Array.ConvertAll(new BitArray(BitConverter.GetBytes(Convert.ToUInt16(value))).Cast<bool>().ToArray(), b => b ? (byte)1 : (byte)0);
        }
    }
}
