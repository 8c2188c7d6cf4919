using Xamarin.Forms;

namespace beltenix.Controls
{
    /// <summary>
    /// A web view whose platform renderer copies each address it visits into CurrentUrl.
    /// </summary>
    public class PaymentWebView : WebView
    {
        public static readonly BindableProperty CurrentUrlProperty =
            BindableProperty.Create(nameof(CurrentUrl), typeof(string), typeof(PaymentWebView), null, BindingMode.TwoWay);

        public string CurrentUrl
        {
            get { return (string)GetValue(CurrentUrlProperty); }
            set { SetValue(CurrentUrlProperty, value); }
        }
    }
}
