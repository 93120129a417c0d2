/*
 * Holds one oscilloscope trigger setting and turns its integer type code into an executable
 * trigger and a localized description. The constructor copies TriggerData and resolves the source
 * signal by matching IndexSW against TriggerSourceId. Self picks an ExecutableTrigger factory by
 * type code. GetName builds the localized text; types 1 and 2 need a non-null Source, and types 0,
 * 3 and 4 use fixed texts. NeedToVisualize depends on the type code and RealTriggerPosition.
 */
using System.Collections.Generic;
using System.Linq;
using QuataTix.Infrastructure;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Oscillography.Triggers
{
    public class Trigger
    {
        /// <summary>
        /// TriggerSource stays at its default, with a null Source, until it is assigned.
        /// </summary>
        public Trigger() { }

        public Trigger(TriggerData data, IEnumerable<OscilloscopeSignal> signals)
        {
            TriggerType     = data.TriggerType;
            TriggerLevel    = data.TriggerLevel;
            TriggerPosition = data.TriggerPosition;
            RealTriggerPosition = data.RealTriggerPosition;

            // Source stays null when no signal has IndexSW equal to TriggerSourceId, and
            // TriggerSource.Name and the edge triggers' GetName then throw on Source access.
            TriggerSource = new TriggerSource
            {
                Value = data.TriggerChannelNumber,
                Source = signals.FirstOrDefault(s => s.IndexSW == data.TriggerSourceId)
            };
        }

        public int TriggerType { get; set; }
        public TriggerSource TriggerSource { get; set; }
        public int TriggerLevel { get; set; }
        public uint TriggerPosition { get; set; }
        public uint RealTriggerPosition { get; set; }

        public bool NeedToVisualize
        {
            get
            {
                // Only types 1 and 2 qualify, and only when RealTriggerPosition is neither 0 nor
                // 2047. Every other combination gives false.
                if (TriggerType == 1 || TriggerType == 2)
                {
                    if (RealTriggerPosition != 0 && RealTriggerPosition != 2047)
                        return true;
                }

                return false;
            }
        }

        public IExecutableTrigger Self
        {
            get
            {
                // Codes 0 to 4 each map to one ExecutableTrigger factory, and any other code
                // yields CreateEmptyTrigger.
                switch (TriggerType)
                {
                    case 0:
                        return ExecutableTrigger.CreateNoneTrigger();
                    case 1:
                        return ExecutableTrigger.CreateRisingEdgeTriggerWithFunctionalGenerator();
                    case 2:
                        return ExecutableTrigger.CreateFallingEdgeTrigger();
                    case 3:
                        return ExecutableTrigger.CreateBufferTriggerWithFunctionalGenerator();
                    case 4:
                        return ExecutableTrigger.CreateFunctionalGeneratorTrigger();
                    default:
                        return ExecutableTrigger.CreateEmptyTrigger();
                }
            }
        }

        public string GetName(IEnumerable<LogicOscilloscopeSignal> logicOscilloscopeSignals)
        {
            // These three lines read TriggerSource.Source for every type; types 0, 3 and 4 do not
            // use them, so a null Source is let through to their fixed texts.
            var analog = TriggerLevel * TriggerSource.Source?.Scale;
            // For a logic source, TriggerLevel acts as a bit number: the match needs the same
            // IndexSW and a BitNumber equal to TriggerLevel.
            var logic = logicOscilloscopeSignals.FirstOrDefault(ls => ls.IndexSW == TriggerSource.Source?.IndexSW && ls.BitNumber == TriggerLevel);
            var units = TriggerSource.Source?.Unit.Name;

            switch (TriggerType)
            {
                case 0:
                    return LocExtension.GetLocalizedValue<string>("AsyncOscilloscope_TriggerWithout");
                case 1:
                    if (TriggerSource.Source.IsLogic)
                    {
                        // If a logic source has no matching logic signal, control falls through
                        // the break to the invalid-trigger text.
                        if (logic != null)
                        {
                            return string.Format(LocExtension.GetLocalizedValue<string>("AsyncOscilloscope_TriggerRisingEdgeLogical"),
                                logic.ShortName, TriggerPosition);
                        }
                    }
                    else
                    {
                        // The analog level is TriggerLevel × Scale, followed by the unit name and
                        // TriggerPosition. Example: level 100 with Scale 0.5 shows 50.
                        return string.Format(LocExtension.GetLocalizedValue<string>("AsyncOscilloscope_TriggerRisingEdge"),
                            TriggerSource.Source.ShortName, analog, units, TriggerPosition);
                    }
                    break;
                case 2:
                    if (TriggerSource.Source.IsLogic)
                    {
                        if (logic != null)
                        {
                            return string.Format(LocExtension.GetLocalizedValue<string>("AsyncOscilloscope_TriggerFallingEdgeLogical"),
                                logic.ShortName, TriggerPosition);
                        }
                    }
                    else
                    {
                        return string.Format(LocExtension.GetLocalizedValue<string>("AsyncOscilloscope_TriggerFallingEdge"),
                            TriggerSource.Source.ShortName, analog, units, TriggerPosition);
                    }
                    break;
                case 3:
                    return LocExtension.GetLocalizedValue<string>("AsyncOscilloscope_Trigger2048Samples");
                case 4:
                    return LocExtension.GetLocalizedValue<string>("AsyncOscilloscope_TriggerFG");
                default:
                    // An unknown type code gives an empty name rather than the invalid text.
                    return string.Empty;
            }

            // Reached only by types 1 and 2 when a logic source has no matching logic signal.
            return LocExtension.GetLocalizedValue<string>("AsyncOscilloscope_TriggerInvalid");
        }
    }
}
