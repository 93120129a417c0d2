// Replacement for MathNet.Filtering (not served): the denoising online filter that
// SpeedControllerTest uses to smooth the amplitude response, a causal running median.
using System;
using System.Collections.Generic;

namespace MathNet.Filtering
{
    /// <summary>
    /// Online filter: each output sample is the median of the last samples seen so far.
    /// </summary>
    public class OnlineFilter
    {
        private readonly int _windowSize;

        private readonly Queue<double> _window = new Queue<double>();

        private OnlineFilter(int windowSize)
        {
            _windowSize = windowSize;
        }

        /// <summary>
        /// Creates a denoising filter: a running median over the last 7 samples.
        /// </summary>
        public static OnlineFilter CreateDenoise()
        {
            return new OnlineFilter(7);
        }

        /// <summary>
        /// Filters the samples in order and returns as many outputs. While the window fills, the
        /// median is taken over the samples seen so far; an even count averages the two middle ones.
        /// </summary>
        public double[] ProcessSamples(double[] samples)
        {
            var result = new double[samples.Length];
            var sorted = new double[_windowSize];
            for (int i = 0; i < samples.Length; i++)
            {
                _window.Enqueue(samples[i]);
                if (_window.Count > _windowSize)
                    _window.Dequeue();

                var count = _window.Count;
                _window.CopyTo(sorted, 0);
                Array.Sort(sorted, 0, count);
                result[i] = count % 2 == 1
                    ? sorted[count / 2]
                    : (sorted[count / 2 - 1] + sorted[count / 2]) / 2;
            }

            return result;
        }
    }
}
