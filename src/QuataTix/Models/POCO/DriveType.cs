using System;

namespace QuataTix.Models.POCO
{
    /// <summary>
    /// Known converter. Every public property but Id, Type and the indexer is a parameter
    /// of the drive by the same abbreviation (ConfigurationManager), so the class holds no other
    /// public property.
    /// </summary>
    public class DriveType
    {
        /// <summary>
        /// Identifier; 65536 marks the placeholder of an unknown converter.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Name shown to the user.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Value of the DT parameter for this converter.
        /// </summary>
        public int DT { get; set; }

        /// <summary>
        /// Value of the parameter property named by the abbreviation.
        /// </summary>
        public decimal this[string abbreviation] => Convert.ToDecimal(GetType().GetProperty(abbreviation)!.GetValue(this));
    }
}
