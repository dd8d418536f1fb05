/*
 * Passes a bool on, one way only, to a target such as IsEnabled.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Jalvalia.Converters
{
    /// <summary>
    /// Enables a field only when it is editable.
    /// </summary>
    public class DisableIfNotEditableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The pattern converts anything but true to false, including null or a non-bool, so
            // the field is disabled by default.
            return value is bool editable && editable;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
