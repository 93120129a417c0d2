namespace QuataTix.Models.POCO
{
    /// <summary>
    /// Group of statuses.
    /// </summary>
    public partial class StatusGroup
    {
        /// <summary>
        /// Identifier; 5 and 6 are errors, 7 warnings.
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
        /// The statuses of the group are inputs that DINLEV can invert, one bit each in load order.
        /// </summary>
        public bool CanInverse { get; set; }
    }
}
