/*
 * Negates a bound bool for one-way bindings; converting back is refused.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace beltenix.Converters
{
    /// <summary>
    /// Turns true into false and false into true.
    /// </summary>
    public class BoolInversionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed without a check, so a null or non-bool value throws instead of
            // converting.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
