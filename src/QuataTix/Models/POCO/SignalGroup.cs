namespace QuataTix.Models.POCO
{
    /// <summary>
    /// Group of oscilloscope signals in the signal lists.
    /// </summary>
    public partial class SignalGroup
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
