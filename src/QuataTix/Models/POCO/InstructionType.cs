namespace QuataTix.Models.POCO
{
    /// <summary>
    /// Source of the drive's instruction (value of INST).
    /// </summary>
    public partial class InstructionType
    {
        /// <summary>
        /// Identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Value of INST.
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// The instruction comes from the program (control mode).
        /// </summary>
        public bool IsControlMode { get; set; }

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
