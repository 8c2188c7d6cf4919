using Xamarin.Forms;

namespace beltenix
{
    /// <summary>
    /// Colours that the XAML reads with x:Static.
    /// </summary>
    public static class AppColors
    {
        public static readonly Color CargoDefaultColor = Color.FromHex("#757575");
        public static readonly Color CargoPrimaryColor = Color.FromHex("#F44336");
        public static readonly Color DefaultWhiteColor = Color.White;
    }
}
