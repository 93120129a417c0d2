namespace QuataTix.Models.POCO
{
    /// <summary>
    /// Unit of measurement.
    /// </summary>
    public partial class Unit
    {
        /// <summary>
        /// Identifier.
        /// </summary>
        public int Id { get; set; }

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
