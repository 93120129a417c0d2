namespace QuataTix.Models.POCO
{
    /// <summary>
    /// Sampling rate of the oscilloscopes with its codes.
    /// </summary>
    public partial class SamplingRate
    {
        /// <summary>
        /// Identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Frequency, Hz.
        /// </summary>
        public double Frequency { get; set; }

        /// <summary>
        /// Code of the rate for the synchronous oscilloscope (MDFRQ).
        /// </summary>
        public int SyncCode { get; set; }

        /// <summary>
        /// Code of the rate for the internal recorder (RCFREQ).
        /// </summary>
        public int AsyncCode { get; set; }

        /// <summary>
        /// Offered by the synchronous oscilloscope.
        /// </summary>
        public bool IsSync { get; set; }

        /// <summary>
        /// Offered by the internal recorder.
        /// </summary>
        public bool IsAsync { get; set; }

        /// <summary>
        /// English name.
        /// </summary>
        public string NameEng { get; set; }

        /// <summary>
        /// Russian name.
        /// </summary>
        public string NameRus { get; set; }

        /// <summary>
        /// Chinese name.
        /// </summary>
        public string NameZho { get; set; }

        /// <summary>
        /// English name, as the log writes it.
        /// </summary>
        public string InvariantName => NameEng;
    }
}
