using System;
using System.Globalization;
using Xamarin.Forms;

namespace beltenix.Converters
{
    /// <summary>
    /// The icon name of a transport kind id from Constants.TransportKindIcons; null for an id it does not hold.
    /// </summary>
    public class GuidToTransportKindIconName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Guid id && Constants.TransportKindIcons.TryGetValue(id, out var icon) ? icon : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
