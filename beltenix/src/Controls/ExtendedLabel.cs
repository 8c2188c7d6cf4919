/*
 * Adds three independent flags, all false by default, that only store values. Label's own
 * rendering does not read them, so what they change depends on a platform renderer.
 */
using Xamarin.Forms;

namespace beltenix.Controls
{
    /// <summary>
    /// A label whose underline, bold and strike-through flags the platform renderer draws.
    /// </summary>
    public class ExtendedLabel : Label
    {
        /// <summary>
        /// Each flag is separate, so underline, bold and strike-through can be combined on one
        /// label.
        /// </summary>
        public static readonly BindableProperty IsUnderlinedProperty =
            BindableProperty.Create(nameof(IsUnderlined), typeof(bool), typeof(ExtendedLabel), false);
        public static readonly BindableProperty IsBoldProperty =
            BindableProperty.Create(nameof(IsBold), typeof(bool), typeof(ExtendedLabel), false);
        public static readonly BindableProperty IsStrikeThroughProperty =
            BindableProperty.Create(nameof(IsStrikeThrough), typeof(bool), typeof(ExtendedLabel), false);

        public bool IsUnderlined
        {
            get { return (bool)GetValue(IsUnderlinedProperty); }
            set { SetValue(IsUnderlinedProperty, value); }
        }

        public bool IsBold
        {
            get { return (bool)GetValue(IsBoldProperty); }
            set { SetValue(IsBoldProperty, value); }
        }

        public bool IsStrikeThrough
        {
            get { return (bool)GetValue(IsStrikeThroughProperty); }
            set { SetValue(IsStrikeThroughProperty, value); }
        }
    }
}
