namespace QuataTix.Models.POCO
{
    /// <summary>
    /// One bit of a logic oscilloscope signal.
    /// </summary>
    public partial class LogicOscilloscopeSignal
    {
        /// <summary>
        /// Identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Number shown to the user, "p" followed by an integer.
        /// </summary>
        public string IndexBS { get; set; }

        /// <summary>
        /// IndexSW of the logic oscilloscope signal.
        /// </summary>
        public int IndexSW { get; set; }

        /// <summary>
        /// Bit of the signal, 0..15.
        /// </summary>
        public int BitNumber { get; set; }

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
        /// Description.
        /// </summary>
        public Description Description { get; set; }
    }
}
