namespace QuataTix.Models.POCO
{
    /// <summary>
    /// Description of a parameter, status or signal.
    /// </summary>
    public partial class Description
    {
        /// <summary>
        /// Identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// English text.
        /// </summary>
        public string NameEng { get; set; }

        /// <summary>
        /// Russian text.
        /// </summary>
        public string NameRus { get; set; }

        /// <summary>
        /// Chinese text.
        /// </summary>
        public string NameZho { get; set; }

        /// <summary>
        /// English name, as the log writes it.
        /// </summary>
        public string InvariantName => NameEng;
    }
}
