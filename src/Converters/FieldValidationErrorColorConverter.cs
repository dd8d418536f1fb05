using System;
using System.Globalization;
using Xamarin.Forms;

namespace Jalvalia.Converters
{
    /// <summary>
    /// Colours a field by its validity: black when valid, the error colour otherwise.
    /// </summary>
    public class FieldValidationErrorColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Color.Black : Color.FromHex("#FF5252");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
