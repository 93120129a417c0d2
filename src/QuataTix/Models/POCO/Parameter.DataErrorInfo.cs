using System.ComponentModel;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.POCO
{
    /// <summary>
    /// Checks of Value and TempValue against the limits and the step, with localized messages.
    /// </summary>
    public partial class Parameter : IDataErrorInfo
    {
        /// <summary>
        /// Message for the checked property (Value or TempValue); null when it is valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                decimal value;
                switch (columnName)
                {
                    case nameof(Value):
                        value = Value;
                        break;
                    case nameof(TempValue):
                        value = TempValue;
                        break;
                    default:
                        return null;
                }

                if (value < MinValue || value > MaxValue)
                    return string.Format(LocExtension.GetLocalizedValue<string>("Parameter_DataErrorInfoMinMaxValue"), MinValue, MaxValue);
                if (value % Scale != 0)
                    return string.Format(LocExtension.GetLocalizedValue<string>("Parameter_DataErrorInfoScaleError"), Scale);
                return null;
            }
        }

        /// <summary>
        /// Not used; the messages come per property.
        /// </summary>
        public string Error => null;
    }
}
