namespace QuataTix.Models.POCO
{
    /// <summary>
    /// Group of parameters in the parameter tree; the group named "Monitor" is polled.
    /// </summary>
    public partial class ParameterGroup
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
        /// Identifier of the parent group; null for a root of the tree.
        /// </summary>
        public int? ParentGroupId { get; set; }

        /// <summary>
        /// Parent group; null for a root of the tree.
        /// </summary>
        public ParameterGroup ParentGroup { get; set; }
    }
}
