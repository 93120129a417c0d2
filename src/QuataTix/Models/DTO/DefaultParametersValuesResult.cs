namespace QuataTix.Models.DTO
{
    /// <summary>
    /// Counts of what writing the default parameter values did.
    /// </summary>
    public class DefaultParametersValuesResult
    {
        /// <summary>
        /// Parameters written with their default value.
        /// </summary>
        public int SetCount { get; set; }
        /// <summary>
        /// Parameters that held their default value already.
        /// </summary>
        public int WithDefaultValuesCount { get; set; }
        /// <summary>
        /// Parameters that are not written: read-only or without a default value.
        /// </summary>
        public int SkippedCount { get; set; }
        /// <summary>
        /// Parameters the drive refused.
        /// </summary>
        public int NotSetCount { get; set; }
    }
}
