using System;

namespace QuataTix.Models.DTO
{
    /// <summary>
    /// One sample of an oscillogram channel: time in s and value.
    /// </summary>
    [Serializable]
    public class DataPoint
    {
        public double Time { get; set; }
        public double Value { get; set; }
    }
}
