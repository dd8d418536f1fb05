/*
 * Turns a sequence of validation messages into its first message for one-way bindings.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Jalvalia.Converters
{
    /// <summary>
    /// The first of a field's validation messages, or null.
    /// </summary>
    public class FirstValidationErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as cast gives null for anything that is not a string sequence, ?. carries that
            // null on, and FirstOrDefault gives null for an empty list.
            return (value as System.Collections.Generic.IEnumerable<string>)?.FirstOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
