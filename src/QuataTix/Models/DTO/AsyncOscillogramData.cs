using System;

namespace QuataTix.Models.DTO
{
    /// <summary>
    /// Data of the internal oscilloscope: four channels of 2048 samples and the trigger.
    /// </summary>
    [Serializable]
    public class AsyncOscillogramData : OscillogramData
    {
        /// <summary>
        /// AsyncCode of the sampling rate.
        /// </summary>
        public int SamplingRate { get; set; }
        public TriggerData Trigger { get; set; }

        /// <summary>
        /// Replaces the values of a channel, keeping its times, and returns this data.
        /// </summary>
        public AsyncOscillogramData SetValues(int channel, double[] values)
        {
            for (var i = 0; i < values.Length; i++)
                ChannelsData[channel][i].Value = values[i];
            return this;
        }
    }
}
