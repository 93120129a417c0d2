using System.Collections.Generic;
using System.Linq;
using QuataTix.Models.DTO;

namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class OscillogramDataExtensions
    {
        /// <summary>
        /// The mean over all recordings of each sample of a channel.
        /// </summary>
        public static double[] MeanOfChannel(this IReadOnlyList<AsyncOscillogramData> oscillograms, int channel)
        {
            var length = oscillograms[0].ChannelsData[channel].Length;
            return Enumerable.Range(0, length)
                .Select(i => oscillograms.Average(o => o.ChannelsData[channel][i].Value))
                .ToArray();
        }

        /// <summary>
        /// The sampling period of the recordings, s.
        /// </summary>
        public static double GetSampleTime(this IReadOnlyList<AsyncOscillogramData> oscillograms) =>
            oscillograms[0].ChannelsData[0][1].Time - oscillograms[0].ChannelsData[0][0].Time;
    }
}
