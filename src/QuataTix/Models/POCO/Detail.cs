namespace QuataTix.Models.POCO
{
    /// <summary>
    /// Further explanation of a parameter's values (multi-line text).
    /// </summary>
    public partial class Detail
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
    }
}
