using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace beltenix.Converters
{
    /// <summary>
    /// True when the list has items, false when it is null or empty; a ConverterParameter of true inverts it.
    /// </summary>
    public class ListToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var hasItems = value is IEnumerable list && list.GetEnumerator().MoveNext();
            return parameter is bool invert && invert ? !hasItems : hasItems;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
