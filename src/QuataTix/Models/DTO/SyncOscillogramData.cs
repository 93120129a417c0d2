using System;

namespace QuataTix.Models.DTO
{
    /// <summary>
    /// Data of the synchronous oscilloscope: two channels at the monitored frequency.
    /// </summary>
    [Serializable]
    public class SyncOscillogramData : OscillogramData
    {
        /// <summary>
        /// SyncCode of the sampling rate.
        /// </summary>
        public int MonitoredFrequency { get; set; }
    }
}
