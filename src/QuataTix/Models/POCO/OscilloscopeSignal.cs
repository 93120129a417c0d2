using System;

namespace QuataTix.Models.POCO
{
    /// <summary>
    /// Signal the drive can stream to the oscilloscopes, selected by its IndexSW.
    /// </summary>
    public partial class OscilloscopeSignal
    {
        /// <summary>
        /// Identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Code of the signal; 0 is no signal.
        /// </summary>
        public int IndexSW { get; set; }

        /// <summary>
        /// Short name.
        /// </summary>
        public string Abbreviation { get; set; }

        /// <summary>
        /// English short name.
        /// </summary>
        public string ShortNameEng { get; set; }

        /// <summary>
        /// Russian short name.
        /// </summary>
        public string ShortNameRus { get; set; }

        /// <summary>
        /// Chinese short name.
        /// </summary>
        public string ShortNameZho { get; set; }

        /// <summary>
        /// English short name, as the log writes it.
        /// </summary>
        public string InvariantShortName => ShortNameEng;

        /// <summary>
        /// Value of one raw step; never 0.
        /// </summary>
        public double Scale { get; set; } = 1;

        /// <summary>
        /// The raw value is signed.
        /// </summary>
        public bool SignedValue { get; set; }

        /// <summary>
        /// Each bit of the raw value is a logic signal.
        /// </summary>
        public bool IsLogic { get; set; }

        /// <summary>
        /// Position in the signal lists.
        /// </summary>
        public int SortIndex { get; set; }

        /// <summary>
        /// Group in the signal lists.
        /// </summary>
        public SignalGroup Group { get; set; }

        /// <summary>
        /// Unit.
        /// </summary>
        public Unit Unit { get; set; }

        /// <summary>
        /// Description.
        /// </summary>
        public Description Description { get; set; }

        /// <summary>
        /// Value of a 16-bit raw sample (low byte first) in the signal's unit.
        /// </summary>
        public double RecalculateValue(byte[] value)
        {
            return SignedValue
                ? BitConverter.ToInt16(value, 0) * Scale
                : BitConverter.ToUInt16(value, 0) * Scale;
        }
    }
}
