/*
 * Converts a bound double into a width derived from the main window's current ActualWidth. It
 * returns 100 when the value is null or there is no main window.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace QuataTix.Views.Converters
{
    public class TwoThirdsDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && Application.Current.MainWindow != null)
            {
                // Values above 100 give the remainder minus a fixed 74, so width 900 and value 200
                // give 626. Value 60 instead gives (900-60)*2/3 = 560.
                if ((double)value > 100.0)
                {
                    return Application.Current.MainWindow.ActualWidth - (double)value - 74.0;

                }
                return (Application.Current.MainWindow.ActualWidth - (double) value)*2.0/3.0;
            }
            return 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && Application.Current.MainWindow != null)
            {
                // Computes (width - value) * 1.5; for example, width 900 and value 300 give 900.
                return (Application.Current.MainWindow.ActualWidth - (double)value) * 1.5;
            }
            return 100;
        }
    }
}
