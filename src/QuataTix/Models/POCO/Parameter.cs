using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace QuataTix.Models.POCO
{
    /// <summary>
    /// Parameter of the drive, addressed on the serial link by IndexSW.
    /// </summary>
    public partial class Parameter : ParameterBase
    {
        private decimal? _tempValue;

        /// <summary>
        /// Number shown to the user, "p" followed by an integer; unique.
        /// </summary>
        public string IndexBS { get; set; }

        /// <summary>
        /// Address of the parameter in the drive.
        /// </summary>
        public byte IndexSW { get; set; }

        /// <summary>
        /// Short name by which the code finds the parameter; unique.
        /// </summary>
        public string Abbreviation { get; set; }

        /// <summary>
        /// The drive reports the parameter but does not take it.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Factory value written by "default values"; null where the parameter has none.
        /// </summary>
        public decimal? DefaultValue { get; set; }

        /// <summary>
        /// Group in the parameter tree.
        /// </summary>
        [XmlIgnore]
        public ParameterGroup Group { get; set; }

        /// <summary>
        /// Description.
        /// </summary>
        [XmlIgnore]
        public Description Description { get; set; }

        /// <summary>
        /// Unit of Value.
        /// </summary>
        [XmlIgnore]
        public Unit Unit { get; set; }

        /// <summary>
        /// When a new value takes effect in the drive.
        /// </summary>
        [XmlIgnore]
        public UpdateCondition UpdateCondition { get; set; }

        /// <summary>
        /// Further explanation of the values; may be null.
        /// </summary>
        [XmlIgnore]
        public Detail Detail { get; set; }

        /// <summary>
        /// Value being edited; follows Value until an edit sets it.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        public decimal TempValue
        {
            get => _tempValue ?? Value;
            set
            {
                _tempValue = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// True when the values stored in the database are out of date.
        /// </summary>
        public bool NeedToUpdate => IsChanged;

        /// <summary>
        /// Takes the edited value as the new Value.
        /// </summary>
        public void SaveEdit()
        {
            var value = TempValue;
            _tempValue = null;
            Value = value;
        }

        /// <summary>
        /// Drops the edited value.
        /// </summary>
        public void CancelEdit()
        {
            _tempValue = null;
            NotifyOfPropertyChange(nameof(TempValue));
        }

        /// <summary>
        /// True when the edited value differs from Value.
        /// </summary>
        public bool IsValueChanged()
        {
            return TempValue != Value;
        }

        /// <inheritdoc />
        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);
            // TempValue shows Value while no edit is open.
            if (propertyName == nameof(Value) && _tempValue == null) base.NotifyOfPropertyChange(nameof(TempValue));
        }

        /// <summary>
        /// The 16-bit raw value (Value / Scale) as the drive takes it, low byte first; signed when
        /// MinValue is negative.
        /// </summary>
        public byte[] GetBinaryValue()
        {
            var raw = Math.Round(Value / Scale);
            return MinValue < 0
                ? BitConverter.GetBytes(Convert.ToInt16(raw))
                : BitConverter.GetBytes(Convert.ToUInt16(raw));
        }

        /// <summary>
        /// Sets Value from the 16-bit raw value the drive sends, low byte first; signed when
        /// MinValue is negative.
        /// </summary>
        public void SetValueBinary(byte[] value)
        {
            Value = (MinValue < 0 ? BitConverter.ToInt16(value, 0) : BitConverter.ToUInt16(value, 0)) * Scale;
        }

        /// <summary>
        /// A detached copy: same identity and links, its own values.
        /// </summary>
        public Parameter Clone()
        {
            return new Parameter
            {
                Id = Id,
                IndexBS = IndexBS,
                IndexSW = IndexSW,
                Abbreviation = Abbreviation,
                Value = Value,
                MinValue = MinValue,
                MaxValue = MaxValue,
                Scale = Scale,
                ReadOnly = ReadOnly,
                Group = Group,
                Description = Description,
                Unit = Unit,
                UpdateCondition = UpdateCondition,
                Detail = Detail
            };
        }

        /// <summary>
        /// A copy of the numeric part for the parameter calculation.
        /// </summary>
        public ParameterBase BaseClone()
        {
            return new ParameterBase
            {
                Id = Id,
                Value = Value,
                MinValue = MinValue,
                MaxValue = MaxValue,
                Scale = Scale
            };
        }
    }
}
