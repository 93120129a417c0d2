/*
 * Reads the bandwidth and the phase crossover from Bode curves, throwing BodeAnalysisException
 * when either cannot be found.
 */
using System;
using System.Linq;
using QuataTix.Exceptions;
using MathNet.Numerics;
using MathNet.Numerics.LinearRegression;

namespace QuataTix.Models.BusinessLogic.Math
{
    public static class BodeAnalysis
    {
        public static double FindBandwidthFrequency(double[] frequency, double[] amplitude)
        {
            var equation = Fit.Polynomial(frequency, amplitude, 7, DirectRegressionMethod.QR);
            // Adding 3 to the constant term moves the root of the fitted curve to where the
            // amplitude is -3 dB.
            equation[0] += 3;
            double bandwidth;

            try
            {
                // Any failure of the root search is rethrown as BodeAnalysisException.
                bandwidth = FindRoots.OfFunction(z => Polynomial.Evaluate(z, equation), frequency.First(), frequency.Last(), 0.01, 50000);
            }
            catch
            {
                throw new BodeAnalysisException("Cannot find bandwidth");
            }

            if (bandwidth >= frequency.Last() || bandwidth <= frequency.First())
            {
                throw new BodeAnalysisException("Bandwidth not in range");
            }

            return bandwidth;
        }

        public static double FindCrossoverFrequency(double[] frequency, double[] phase)
        {
            // Returns the frequency of the first bin, from index 2 on, whose phase exceeds the
            // previous bin's by more than 300. A degree curve wrapping from near -180 to near +180
            // is such a jump.
            for (var i = 2; i < phase.Length; i++)
            {
                if (phase[i] - phase[i - 1] > 300)
                {
                    return frequency[i];
                }
            }

            throw new BodeAnalysisException("Cannot find phase crossover");
        }
    }
}
