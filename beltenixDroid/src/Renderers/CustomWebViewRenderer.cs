/*
 * Sets up the Android WebView behind PaymentWebView on its first attachment. It copies the
 * WebView's URL into CurrentUrl on system UI visibility changes and installs MyWebViewClient to
 * track navigation. It also enables a wide viewport and pinch zoom without on-screen buttons,
 * turns off caching and lets JavaScript open windows.
 */
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using beltenix.Controls;
using beltenix.Droid.Renderers;

[assembly: ExportRenderer(typeof(PaymentWebView), typeof(CustomWebViewRenderer))]
namespace beltenix.Droid.Renderers
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        public CustomWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            // Runs only when there was no previous element, so the handler and client are not
            // added again for a replaced element.
            if(e.OldElement == null)
            {
                Control.SystemUiVisibilityChange += (sender, ev) =>
                {
                    (Element as PaymentWebView).CurrentUrl = (sender as Android.Webkit.WebView).Url;
                };
                Control.SetWebViewClient(new MyWebViewClient(Element, Control));
                
                Control.Settings.UseWideViewPort = true;
                Control.Settings.BuiltInZoomControls = true;
                Control.Settings.DisplayZoomControls = false;
                Control.Settings.CacheMode = Android.Webkit.CacheModes.NoCache;
                Control.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            }
        }

    }
}
