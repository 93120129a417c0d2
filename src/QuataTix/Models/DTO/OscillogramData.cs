using System;
using System.Collections.Generic;

namespace QuataTix.Models.DTO
{
    /// <summary>
    /// The data of an oscillogram as it is saved to and read from a file.
    /// </summary>
    [Serializable]
    public abstract class OscillogramData
    {
        /// <summary>
        /// Points of each channel.
        /// </summary>
        public DataPoint[][] ChannelsData { get; set; }
        /// <summary>
        /// Signal abbreviation of each channel.
        /// </summary>
        public List<string> SeriesNames { get; set; }
        /// <summary>
        /// IndexSW of the signal on each channel.
        /// </summary>
        public List<int> ChannelSignals { get; set; }
        /// <summary>
        /// Parameter values by abbreviation when the oscillogram was received.
        /// </summary>
        public Dictionary<string, decimal> PostReceiveParametersValues { get; set; }
    }
}
