using System;
using System.Globalization;
using Xamarin.Forms;

namespace beltenix.Converters
{
    /// <summary>
    /// True when the bound value is null, false when it is set.
    /// </summary>
    public class StaticResourceInverseValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
