using System.ComponentModel.DataAnnotations.Schema;
using Caliburn.Micro;

namespace QuataTix.Models.POCO
{
    /// <summary>
    /// One bit of a status word (a parameter with the same IndexSW).
    /// </summary>
    public class Status : PropertyChangedBase
    {
        private bool _value;

        private bool _inversion;

        /// <summary>
        /// Switches change notification on and off; runtime state only, not stored.
        /// </summary>
        [NotMapped]
        public override bool IsNotifying
        {
            get => base.IsNotifying;
            set => base.IsNotifying = value;
        }

        /// <summary>
        /// Identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Short name by which the code finds the status; unique.
        /// </summary>
        public string Abbreviation { get; set; }

        /// <summary>
        /// IndexSW of the status word.
        /// </summary>
        public byte IndexSW { get; set; }

        /// <summary>
        /// Bit of the status word, 0..15.
        /// </summary>
        public int BitNumber { get; set; }

        /// <summary>
        /// Identifier of the group; groups 5 and 6 hold errors, group 7 warnings.
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// Group.
        /// </summary>
        public StatusGroup Group { get; set; }

        /// <summary>
        /// Description.
        /// </summary>
        public Description Description { get; set; }

        /// <summary>
        /// State of the bit as last read from the drive.
        /// </summary>
        [NotMapped]
        public bool Value
        {
            get => _value;
            set => Set(ref _value, value);
        }

        /// <summary>
        /// The drive inverts the input (DINLEV bit of a status in a group that can invert).
        /// </summary>
        [NotMapped]
        public bool Inversion
        {
            get => _inversion;
            set => Set(ref _inversion, value);
        }
    }
}
