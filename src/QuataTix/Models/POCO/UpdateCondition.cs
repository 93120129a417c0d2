namespace QuataTix.Models.POCO
{
    /// <summary>
    /// When a new parameter value takes effect: 1 only while the servo is disabled, 2 after a reset.
    /// </summary>
    public partial class UpdateCondition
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
    }
}
