/*
 * Tests whether a value's text form is exactly six characters long.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Jalvalia.Converters
{
    /// <summary>
    /// True once the entered code has its six digits.
    /// </summary>
    public class PinLengthValidationErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Counts characters, not digits, so "12345a" gives true; a null value makes the chain
            // yield null, and null == 6 is false.
            return value?.ToString().Length == 6;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
