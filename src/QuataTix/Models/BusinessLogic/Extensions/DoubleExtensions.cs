using System;
using System.Collections;
using System.Collections.Generic;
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
            return System.Math
                .Round(value, decimals, MidpointRounding.AwayFromZero)
                .ToString("0.#############################", CultureInfo.InvariantCulture);
        }

        public static Matrix<double> ToMatrix(this double value) => new[] { new[] { value } }.ToMatrix();

        /// <summary>
        /// Each inner array becomes a row.
        /// </summary>
        public static Matrix<double> ToMatrix(this double[][] rows) => Matrix<double>.Build.DenseOfRowArrays(rows);

        /// <summary>
        /// The values become one column.
        /// </summary>
        public static Matrix<double> ToMatrix(this IEnumerable<double> values) => Matrix<double>.Build.DenseOfColumns(new[] { values });

        /// <summary>
        /// Converts radians to degrees in place.
        /// </summary>
        public static void RadianToDegree(this double[] values)
        {
            for (var i = 0; i < values.Length; i++)
                values[i] = MathNet.Numerics.Trig.RadianToDegree(values[i]);
        }

        /// <summary>
        /// Lifts every value below the limit by whole steps until it is at or above the limit, and
        /// returns the same array.
        /// </summary>
        public static double[] LimitFalling(this double[] values, double limit, double step)
        {
            for (var i = 0; i < values.Length; i++)
                while (values[i] < limit)
                    values[i] += step;
            return values;
        }

        public static byte[] ToBitArray(this double value)
        {
            // Convert.ToUInt16 rounds to the nearest even and throws outside 0 to 65535. The 16
            // results come least significant bit first on little-endian machines, so 5.0 gives
            // 1,0,1,0,…
            return Array.ConvertAll(new BitArray(BitConverter.GetBytes(Convert.ToUInt16(value))).Cast<bool>().ToArray(), b => b ? (byte)1 : (byte)0);
        }
    }
}
