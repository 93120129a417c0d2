using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;
using Caliburn.Micro;

namespace QuataTix.Models.POCO
{
    /// <summary>
    /// The numeric part of a drive parameter: its value, its limits and its step (Scale). The
    /// parameter calculation works on copies of this part (<see cref="Parameter.BaseClone"/>).
    /// </summary>
    public class ParameterBase : PropertyChangedBase
    {
        private decimal _value;

        private decimal _minValue;

        private decimal _maxValue;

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
        /// Value in the parameter's unit: the 16-bit raw value of the drive multiplied by Scale.
        /// </summary>
        public decimal Value
        {
            get => _value;
            set => SetStoredValue(ref _value, value);
        }

        /// <summary>
        /// Lowest allowed value; a negative limit makes the raw value signed.
        /// </summary>
        public decimal MinValue
        {
            get => _minValue;
            set => SetStoredValue(ref _minValue, value);
        }

        /// <summary>
        /// Highest allowed value.
        /// </summary>
        public decimal MaxValue
        {
            get => _maxValue;
            set => SetStoredValue(ref _maxValue, value);
        }

        /// <summary>
        /// Value of one raw step; never 0.
        /// </summary>
        public decimal Scale { get; set; } = 1;

        /// <summary>
        /// True once Value, MinValue or MaxValue took another value after the object was created or
        /// loaded from the database (which writes the fields directly).
        /// </summary>
        protected bool IsChanged { get; private set; }

        /// <summary>
        /// Rounds a value to a whole number of steps of Scale.
        /// </summary>
        public decimal GetRoundedDecimal(decimal value)
        {
            return Math.Round(value / Scale) * Scale;
        }

        /// <summary>
        /// Value rounded to a whole number of steps of Scale.
        /// </summary>
        public decimal GetRoundedValue()
        {
            return GetRoundedDecimal(Value);
        }

        private void SetStoredValue(ref decimal field, decimal value, [CallerMemberName] string propertyName = null)
        {
            if (field == value) return;
            field = value;
            IsChanged = true;
            NotifyOfPropertyChange(propertyName);
        }
    }
}
