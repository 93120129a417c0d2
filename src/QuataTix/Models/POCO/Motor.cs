using System;

namespace QuataTix.Models.POCO
{
    /// <summary>
    /// Known motor. Every public property but Id, Type, IsVisible and the indexer is a parameter
    /// of the drive by the same abbreviation (ConfigurationManager), so the class holds no other
    /// public property.
    /// </summary>
    public class Motor
    {
        /// <summary>
        /// Identifier; 65536 marks the placeholder of an unknown motor.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Name shown to the user.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Value of the MT parameter for this motor.
        /// </summary>
        public int MT { get; set; }

        /// <summary>
        /// Offered in the configuration dialog.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Value of the parameter property named by the abbreviation.
        /// </summary>
        public decimal this[string abbreviation] => Convert.ToDecimal(GetType().GetProperty(abbreviation)!.GetValue(this));
    }
}
