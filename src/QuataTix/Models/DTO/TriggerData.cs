using System;
using QuataTix.Models.BusinessLogic.Oscillography.Triggers;

namespace QuataTix.Models.DTO
{
    /// <summary>
    /// A trigger as it is saved with an oscillogram: the source is kept by its IndexSW only.
    /// </summary>
    [Serializable]
    public class TriggerData
    {
        public TriggerData(Trigger trigger)
        {
            TriggerType = trigger.TriggerType;
            TriggerLevel = trigger.TriggerLevel;
            TriggerPosition = trigger.TriggerPosition;
            RealTriggerPosition = trigger.RealTriggerPosition;
            TriggerChannelNumber = trigger.TriggerSource.Value;
            TriggerSourceId = trigger.TriggerSource.Source?.IndexSW ?? 0;
        }

        public int TriggerType { get; set; }
        public int TriggerLevel { get; set; }
        public uint TriggerPosition { get; set; }
        public uint RealTriggerPosition { get; set; }
        public int TriggerChannelNumber { get; set; }
        public int TriggerSourceId { get; set; }
    }
}
