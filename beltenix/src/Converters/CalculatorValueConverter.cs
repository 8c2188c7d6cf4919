using System;
using System.Globalization;
using Xamarin.Forms;

namespace beltenix.Converters
{
    /// <summary>
    /// Between a number and an entry's text: 0 shows as an empty entry, and the typed text, with
    /// either a comma or a point as the decimal separator, reads back as a double (0 when it is
    /// empty or not a number).
    /// </summary>
    public class CalculatorValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var number = System.Convert.ToDouble(value ?? 0, CultureInfo.InvariantCulture);
            return number == 0 ? string.Empty : number.ToString(CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double.TryParse((value as string)?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var number);
            return number;
        }
    }
}
