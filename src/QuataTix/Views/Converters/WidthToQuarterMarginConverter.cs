/*
 * Turns a bound width into a Thickness whose left margin is derived from that width, with top,
 * right and bottom fixed at 5. A non-double value yields 5 on all sides.
 */
using System;
using System.Windows;

namespace QuataTix.Views.Converters
{
    public class WidthToQuarterMarginConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double width;

            if (value is double)
            {
                width = (double)value;
            }
            else
            {
                return new Thickness(5, 5, 5, 5);
            }

            // The parameter supplies a space value, parsed with the current culture; without a
            // string parameter it defaults to 100.
            string paramString = parameter as string;
            if (paramString == null)
            {
                paramString = "100";
            }

            double space = double.Parse(paramString);

            // When space exceeds half the width, the left margin is (width - space)/2, so width
            // 160 gives 30. Otherwise it is a quarter of the width, so width 300 gives 75.
            if (space > width/2)
            {
                return new Thickness((width-space)/2, 5, 5, 5);
            }

            return new Thickness(width / 4, 5, 5, 5);

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always returns 0; no width is recovered from a margin.
            return 0;
        }
    }
}
