using System;
using System.Globalization;
using Xamarin.Forms;

namespace Jalvalia.Converters
{
    /// <summary>
    /// Shows a field that still holds its placeholder in gray, and a chosen value in black.
    /// </summary>
    public class ShowHighlightForDefaultFieldConverter : IValueConverter
    {
        /// <summary>
        /// The placeholders the view models put in their pickers until a value is chosen.
        /// </summary>
        static readonly string[] Placeholders =
        {
            "", "State", "District", "City", "Pin code", "Address*", "Invoice Date*",
            "Product Category*", "Product Sub Category*", "Product Code*", "Product Item*"
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null || Array.IndexOf(Placeholders, value.ToString()) >= 0 ? Color.Gray : Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
