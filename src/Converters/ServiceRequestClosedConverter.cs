/*
 * Decides from a status text whether a service request is finished, ignoring case.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Jalvalia.Converters
{
    /// <summary>
    /// True for the statuses that close a service request.
    /// </summary>
    public class ServiceRequestClosedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ToLower lets "Closed" or "WORK DONE" match; a null value gives null, which matches
            // no status and returns false.
            var status = value?.ToString().ToLower();
            // Both spellings of cancelled are accepted.
            return status == "closed" || status == "canceled" || status == "cancelled" || status == "work done";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
