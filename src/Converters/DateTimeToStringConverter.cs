using System;
using System.Globalization;
using Xamarin.Forms;

namespace Jalvalia.Converters
{
    /// <summary>
    /// Shows a date and time as "MMM dd, yyyy hh:mm tt"; no date shows as an empty text.
    /// </summary>
    public class DateTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date && date != DateTime.MinValue ? date.ToString("MMM dd, yyyy hh:mm tt", CultureInfo.InvariantCulture) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
