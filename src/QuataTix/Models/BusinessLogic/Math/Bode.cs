/*
 * Computes Bode amplitude and phase curves from an input record and an output record. Both records
 * go through the same transform, followed by Normalize. Butterfly.DecimationInFrequency is used
 * when the count is a power of two, and Fourier.DiscreteTransform otherwise. Amplitude is the
 * per-bin magnitude ratio in decibels. Phase is output phase minus input phase, wrapped then
 * unwrapped, optionally limited and polynomial-smoothed, then wrapped again and converted to
 * degrees. GetBodeFrequency supplies the matching frequency axis, and the phase paths share Wrap
 * and Unwrap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Extensions;
using Euclid = MathNet.Numerics.Euclid;
using MathNet.Numerics;

namespace QuataTix.Models.BusinessLogic.Math
{
    public static class Bode
    {
        public static double[] SubtractPhases(double[] inputPhase, double[] outputPhase)
        {
            var phase = new double[inputPhase.Length];

            for (var i = 0; i < phase.Length; i++)
            {
                phase[i] = outputPhase[i] - inputPhase[i];
            }

            return Fix(phase);
        }

        /// <summary>
        /// Works on a copy, so Wrap does not alter the caller's array. Wrapping first puts every
        /// value in (-π, π], so Unwrap starts from principal values.
        /// </summary>
        private static double[] Fix(double[] original)
        {
            var fixedPhases = new double[original.Length];
            original.CopyTo(fixedPhases, 0);
            Wrap(fixedPhases);

            return Unwrap(fixedPhases);
        }

        public static double[] GetBodeAmplitude(IEnumerable<double> input, IEnumerable<double> output)
        {
            // The sequences are counted here and enumerated again by the transforms, so they must
            // yield the same items each time.
            if (input.Count() != output.Count())
                throw new ArgumentException(@"Input length must be equal output length", nameof(input));

            Complex[] result1, result2;

            if (Euclid.IsPowerOfTwo(input.Count()))
            {
                result1 = Butterfly.DecimationInFrequency(input).Normalize();
                result2 = Butterfly.DecimationInFrequency(output).Normalize();
            }
            else
            {
                result1 = Fourier.DiscreteTransform(input).Normalize();
                result2 = Fourier.DiscreteTransform(output).Normalize();
            }

            return CalculateAmplitude(result1, result2);
        }

        public static double[] GetBodeAmplitude(IEnumerable<double> input)
        {
            Complex[] result;

            if (Euclid.IsPowerOfTwo(input.Count()))
            {
                result = Butterfly.DecimationInFrequency(input).Normalize();
            }
            else
            {
                result = Fourier.DiscreteTransform(input).Normalize();
            }

            return CalculateAmplitude(result);
        }

        public static double[] GetBodeAmplitude(IEnumerable<double> input, IEnumerable<double> output, int index, int length)
        {
            return GetBodeAmplitude(input, output).Skip(index).Take(length).ToArray();
        }

        public static double[] GetBodeAmplitude(IEnumerable<double> input, IEnumerable<double> output, int length)
        {
            return GetBodeAmplitude(input, output).Take(length).ToArray();
        }

        public static double[] GetBodePhase(IEnumerable<double> input, IEnumerable<double> output, bool isChirp)
        {
            return GetBodePhase(input, output, isChirp, false);
        }

        public static double[] GetBodePhase(IEnumerable<double> input, IEnumerable<double> output, bool isChirp, bool fitResult)
        {
            if (input.Count() != output.Count())
                throw new ArgumentException(@"Input length must be equal output length", nameof(input));

            Complex[] result1, result2;

            if (Euclid.IsPowerOfTwo(input.Count()))
            {
                result1 = Butterfly.DecimationInFrequency(input).Normalize();
                result2 = Butterfly.DecimationInFrequency(output).Normalize();
            }
            else
            {
                result1 = Fourier.DiscreteTransform(input).Normalize();
                result2 = Fourier.DiscreteTransform(output).Normalize();
            }

            var phase1 = result1.GetPhase();

            // Without chirp, both phases are limited to the first 1024 bins, the half spectrum of
            // a 2048-sample record.
            var maxFrequencyIndex = 1024;

            if (isChirp)
            {
                // For a chirp record, phase is limited to the bins before the input phase first
                // drops, as found by GetChirpMaxFrequencyIndex.
                maxFrequencyIndex = GetChirpMaxFrequencyIndex(phase1);
            }

            phase1 = phase1.Take(maxFrequencyIndex).ToArray();
            var phase2 = result2.GetPhase().Take(maxFrequencyIndex).ToArray();

            var phase = SubtractPhases(phase1, phase2);

            if (fitResult)
            {
                // The falling limit is read from settings in degrees, -540 by default, and
                // converted to radians before LimitFalling. Approximation.Fit then fits the curve
                // over bin indices.
                phase = phase.LimitFalling(MathNet.Numerics.Trig.DegreeToRadian(ApplicationSettings.GetSettingByKey<int>("PhaseFallingLimit", -540)), 2.0 * System.Math.PI);
                phase = Approximation.Fit(phase);
            }

            // Wrapping again puts the unwrapped or smoothed curve back into (-π, π] before
            // RadianToDegree converts it to degrees.
            Wrap(phase);
            phase.RadianToDegree();

            return phase;
        }

        /// <summary>
        /// Unwraps like Unwrap but stops at the first step that drops by more than π. Rises above π
        /// are unwrapped and do not stop it. Returns twice the stopping index, capped at 1024.
        /// Example: a drop at index 300 gives 600; a drop at 700 gives 1024, as does no drop in a
        /// record of 600 or more bins.
        /// </summary>
        public static int GetChirpMaxFrequencyIndex(double[] inputPhase)
        {
            var length = inputPhase.Length;
            var output = new double[inputPhase.Length];
            var previous = inputPhase[0];

            output[0] = previous;
            double diff = 0;
            int i;

            for (i = 1; i < length; i++)
            {
                var newPhase = inputPhase[i] + diff;

                var delta = newPhase - previous;
                if (delta > System.Math.PI)
                {
                    while (delta > System.Math.PI)
                    {
                        diff -= 2.0 * System.Math.PI;
                        delta -= 2.0 * System.Math.PI;
                    }
                }
                if (delta < -System.Math.PI)
                {
                    while (delta < -System.Math.PI)
                    {
                        diff += 2.0 * System.Math.PI;
                        delta += 2.0 * System.Math.PI;
                    }

                    break;
                }

                newPhase = inputPhase[i] + diff;

                previous = newPhase;
                output[i] = newPhase;
            }

            return i * 2 > 1024 ? 1024 : i*2;
        }

        /// <summary>
        /// Gain in decibels per bin is 20·log10(|out|/|in|); for example, |out| = 1 and |in| = 10
        /// give -20 dB. Bin 0 is fixed at 0. A bin that comes out NaN or infinite, as from a zero
        /// magnitude, repeats the previous value. transformedOutput must be at least as long as
        /// transformedInput.
        /// </summary>
        public static double[] CalculateAmplitude(Complex[] transformedInput, Complex[] transformedOutput)
        {
            var length = transformedInput.Length;
            var amplitudes = new double[length];

            amplitudes[0] = 0;

            for (var i = 1; i < length; i++)
            {
                var ratio = 20 * System.Math.Log10(transformedOutput[i].Magnitude / transformedInput[i].Magnitude);

                if (double.IsNaN(ratio) || double.IsInfinity(ratio))
                {
                    amplitudes[i] = amplitudes[i - 1];
                }
                else
                {
                    amplitudes[i] = ratio;
                }
            }

            return amplitudes;
        }

        /// <summary>
        /// Returns raw magnitudes, not decibels. Bin 0 is forced to 0, and non-finite values repeat
        /// the previous bin.
        /// </summary>
        public static double[] CalculateAmplitude(Complex[] transformed)
        {
            var length = transformed.Length;
            var amplitudes = new double[length];

            amplitudes[0] = 0;

            for (var i = 1; i < length; i++)
            {
                amplitudes[i] = transformed[i].Magnitude;

                if (double.IsNaN(amplitudes[i]) || double.IsInfinity(amplitudes[i]))
                {
                    amplitudes[i] = amplitudes[i - 1];
                }
            }

            return amplitudes;
        }

        public static double[] GetBodeFrequency(double sampleTime, int length)
        {
            var frequencies = new double[length];
            // Bin spacing is 1 / (sampleTime · 2048) whatever length is asked for; for example,
            // sampleTime 0.001 s gives about 0.488 Hz per bin.
            var step = 1 / (sampleTime * 2048);

            for (var i = 0; i < length; i++)
            {
                frequencies[i] = i * step;
            }

            return frequencies;
        }

        /// <summary>
        /// Adds a running multiple of 2π so that each step between consecutive outputs lies within
        /// [-π, π]. Example: 3.0 then -3.0 differ by -6.0, so 2π is added and the second output is
        /// about 3.28. The list must hold at least one element, because phase[0] is read first.
        /// </summary>
        public static double[] Unwrap(IReadOnlyList<double> phase)
        {
            var length = phase.Count;
            var output = new double[phase.Count];
            var previous = phase[0];

            output[0] = previous;
            double diff = 0;

            for (var i = 1; i < length; i++)
            {
                var newPhase = phase[i] + diff;

                var delta = newPhase - previous;
                if (delta > System.Math.PI)
                {
                    while (delta > System.Math.PI)
                    {
                        diff -= 2.0 * System.Math.PI;
                        delta -= 2.0 * System.Math.PI;
                    }
                }
                if (delta < -System.Math.PI)
                {
                    while (delta < -System.Math.PI)
                    {
                        diff += 2.0 * System.Math.PI;
                        delta += 2.0 * System.Math.PI;
                    }
                }

                newPhase = phase[i] + diff;

                previous = newPhase;
                output[i] = newPhase;
            }

            return output;
        }

        public static void Wrap(this double[] phases)
        {
            for (var i = 0; i < phases.Length; i++)
            {
                // atan2(sin θ, cos θ) maps any angle into (-π, π]; for example, 3π/2 becomes -π/2.
                // The array is changed in place.
                phases[i] = System.Math.Atan2(System.Math.Sin(phases[i]), System.Math.Cos(phases[i]));
            }
        }
    }
}
