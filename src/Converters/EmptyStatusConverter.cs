using System;
using System.Globalization;
using Xamarin.Forms;

namespace Jalvalia.Converters
{
    /// <summary>
    /// Shows a status in capitals, or N/A when there is none.
    /// </summary>
    public class EmptyStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value?.ToString()) ? "N/A" : value.ToString().ToUpper();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
