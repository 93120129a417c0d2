/*
 * Pairs a channel number with its oscilloscope signal and formats both as a localized channel
 * label.
 */
using System;
using QuataTix.Models.POCO;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Oscillography.Triggers
{
    [Serializable]
    public struct TriggerSource
    {
        public OscilloscopeSignal Source { get; set; }
        public int Value { get; set; }
        public string Name
        {
            get
            {
                // The label is the localized channel text, then Value, the signal's description
                // name, and its abbreviation in parentheses.
                return string.Format("{0} {1} - {2} ({3})", LocExtension.GetLocalizedValue<string>("TriggerDialog_Channel"),
                    Value, Source.Description.Name, Source.Abbreviation);
            }
        }
    }
}
