using Xamarin.Forms;

namespace beltenix.Controls
{
    /// <summary>
    /// A picker whose platform renderer drops the native background when HasBorder is false.
    /// </summary>
    public class ExtendedPicker : Picker
    {
        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.Create(nameof(HasBorder), typeof(bool), typeof(ExtendedPicker), false);

        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }
    }
}
