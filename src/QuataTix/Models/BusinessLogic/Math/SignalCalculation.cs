using System.Linq;
using QuataTix.Models.BusinessLogic.Core;

namespace QuataTix.Models.BusinessLogic.Math
{
    /// <summary>
    /// The functional generator's signal as the drive will produce it, for the preview. IIP1 is
    /// the amplitude and IIP2 the offset; IIP3 and IIP4 are the pulse period and pulse width in ms,
    /// the sine frequency in Hz (IIP4 unused), or the chirp's end and start frequencies in Hz. A
    /// unit code n multiplies its value by 10^n.
    /// </summary>
    public static class SignalCalculation
    {
        /// <summary>
        /// Samples drawn per pulse or sine period.
        /// </summary>
        private const int PointsPerPeriod = 100;

        /// <summary>
        /// Samples drawn per chirp sweep: the length of an internal oscilloscope record.
        /// </summary>
        private const int PointsPerSweep = 2048;

        /// <summary>
        /// Length of one chirp sweep, ms; no parameter gives it.
        /// </summary>
        private const double SweepDuration = 1000;

        /// <summary>
        /// Raw levels in current mode are hundredths of an ampere (the scale the screen gives IIP1
        /// and IIP2 there), so the preview shows amperes; other modes show the raw levels.
        /// </summary>
        private const double CurrentModeScale = 0.01;

        /// <summary>
        /// Returns evenly spaced times in ms starting at 0 and the values at them: a constant as
        /// two points, one to PCRT periods of a pulse or sine, or PCRT chirp sweeps. The encoder
        /// settings are taken for the drive's units but no preview unit needs them.
        /// </summary>
        public static void GetSignal(out double[] time, out double[] value, short[] parameters, ushort[] units,
            OperationMode mode, ushort repeats, FGMotionType type, int encoderResolution, int encoderPeriod)
        {
            var p = parameters.Select((v, i) => v * System.Math.Pow(10, units[i])).ToArray();
            var levelScale = mode == OperationMode.Current ? CurrentModeScale : 1;
            var amplitude = p[0] * levelScale;
            var offset = p[1] * levelScale;

            switch (type)
            {
                case FGMotionType.Const:
                    time = new[] { 0, SweepDuration };
                    value = new[] { offset + amplitude, offset + amplitude };
                    break;
                case FGMotionType.Pulse:
                    {
                        var period = p[2];
                        var width = p[3];
                        time = Sample(period / PointsPerPeriod, repeats * PointsPerPeriod);
                        value = time.Select(t => t % period < width ? offset + amplitude : offset).ToArray();
                        break;
                    }
                case FGMotionType.Sine:
                    {
                        var period = 1000 / p[2];
                        time = Sample(period / PointsPerPeriod, repeats * PointsPerPeriod);
                        value = time.Select(t => offset + amplitude * System.Math.Sin(2 * System.Math.PI * t / period)).ToArray();
                        break;
                    }
                case FGMotionType.Chirp:
                    {
                        // Linear sweep from IIP4 up to IIP3; the phase restarts with every sweep.
                        var startFrequency = p[3] / 1000;
                        var rate = (p[2] / 1000 - startFrequency) / SweepDuration;
                        time = Sample(SweepDuration / PointsPerSweep, repeats * PointsPerSweep);
                        value = time.Select(t => t % SweepDuration)
                            .Select(t => offset + amplitude * System.Math.Sin(2 * System.Math.PI * (startFrequency * t + rate * t * t / 2)))
                            .ToArray();
                        break;
                    }
                default:
                    time = new double[0];
                    value = new double[0];
                    break;
            }
        }

        private static double[] Sample(double step, int count)
        {
            return Enumerable.Range(0, count).Select(i => i * step).ToArray();
        }
    }
}
