using System;
using System.Windows.Data;

namespace QuataTix.Views.Converters
{
    /// <summary>
    /// True for false and false for true: enables a control while a state is off.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value is true);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value is true);
        }
    }
}
