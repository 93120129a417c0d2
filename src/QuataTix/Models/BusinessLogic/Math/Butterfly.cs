/*
 * Computes radix-2 FFTs by recursion on complex frames, plus wrappers that turn real samples or a
 * chart data series into a complex frame, run the frequency-decimation transform and keep half of
 * its bins. Each recursive level halves the frame until one element is left. The time version
 * splits the input before recursing and combines afterwards; the frequency version combines first
 * and reorders the output afterwards. Neither transform divides by the length.
 */
using System;
using System.Linq;
using System.Numerics;
using Abt.Controls.SciChart.Model.DataSeries;
using QuataTix.Models.BusinessLogic.Extensions;

namespace QuataTix.Models.BusinessLogic.Math
{
    public static class Butterfly
    {
        private const double DoublePi = 2.0 * System.Math.PI;

        /// <summary>
        /// Recursive radix-2 DIT FFT; length must be a power of two. direct selects forward
        /// (negative exponent) or inverse; no 1/N scaling.
        /// </summary>
        public static Complex[] DecimationInTime(Complex[] frame, bool direct)
        {
            // A one-element frame is its own transform, so the same array comes back, not a copy.
            if (frame.Length == 1)
                return frame;

            var halfLength = frame.Length >> 1;
            var length = frame.Length;

            var oddComplexes = new Complex[halfLength];
            var evenComplexes = new Complex[halfLength];

            for (var i = 0; i < halfLength; i++)
            {
                // Even indices go to one half and odd indices to the other, e.g. a frame of 8
                // gives evens 0, 2, 4, 6 and odds 1, 3, 5, 7.
                var ii = i << 1;

                oddComplexes[i] = frame[ii + 1];
                evenComplexes[i] = frame[ii];
            }

            var oddSamples = DecimationInTime(oddComplexes, direct);
            var evenSamples = DecimationInTime(evenComplexes, direct);

            var theta = direct ? -DoublePi / length : DoublePi / length;
            var w = new Complex(System.Math.Cos(theta), System.Math.Sin(theta));
            var wn = Complex.One;

            var result = new Complex[length];

            // wn is multiplied by w on every pass, so at step i it equals w^i; for length 4
            // forward, theta is -pi/2 and wn runs 1, then -i.
            for (var i = 0; i < halfLength; i++)
            {
                result[i] = evenSamples[i] + wn * oddSamples[i];
                // Bin i + N/2 reuses the same product with a minus sign, because its twiddle
                // factor is the negative of w^i.
                result[i + halfLength] = evenSamples[i] - wn * oddSamples[i];

                wn *= w;
            }

            return result;
        }

        /// <summary>
        /// Recursive radix-2 DIF FFT; length must be a power of two. The final interleave restores
        /// natural bin order.
        /// </summary>
        public static Complex[] DecimationInFrequency(Complex[] frame, bool direct)
        {
            if (frame.Length == 1)
                return frame;

            var halfLength = frame.Length >> 1;
            var length = frame.Length;

            var theta = direct ? -DoublePi / length : DoublePi / length;

            var w = new Complex(System.Math.Cos(theta), System.Math.Sin(theta));
            var wn = Complex.One;

            var result = new Complex[length];

            for (var i = 0; i < halfLength; i++)
            {
                // Sums fill the first half and twiddled differences fill the second half; their
                // sub-transforms later become the even and odd output bins.
                result[i] = frame[i] + frame[i + halfLength];
                result[i + halfLength] = wn * (frame[i] - frame[i + halfLength]);

                wn *= w;
            }

            var evenComplexes = new Complex[halfLength];
            var oddComplexes = new Complex[halfLength];

            for (var i = 0; i < halfLength; i++)
            {
                evenComplexes[i] = result[i];
                oddComplexes[i] = result[i + halfLength];
            }

            evenComplexes = DecimationInFrequency(evenComplexes, direct);
            oddComplexes = DecimationInFrequency(oddComplexes, direct);

            // Interleaving puts the sums' transform at even bins and the differences' transform at
            // odd bins, which is natural order.
            for (var i = 0; i < halfLength; i++)
            {
                var ii = i << 1;

                result[ii] = evenComplexes[i];
                result[ii + 1] = oddComplexes[i];
            }

            return result;
        }

        /// <summary>
        /// Returns only the first half of the bins, which carries all the information for a real
        /// input.
        /// </summary>
        public static Complex[] DecimationInFrequency(System.Collections.Generic.IEnumerable<double> input, bool direct = true)
        {
            var raw = input.ToComplex();
            var computed = DecimationInFrequency(raw, direct);
            return computed.TakeHalf().ToArray();
        }

        public static Complex[] DecimationInFrequency(IDataSeries<double, double> signal, bool direct = true)
        {
            // Follows the same path as the sequence overload, starting from the chart series.
            var raw = signal.ToComplex();
            var computed = DecimationInFrequency(raw, direct);
            return computed.TakeHalf().ToArray();
        }
    }
}
