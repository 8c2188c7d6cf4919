/*
 * Writes the URL of each navigation and each resource request into PaymentWebView.CurrentUrl and
 * logs it, then leaves loading to the base class. For requests matching either of two URL
 * fragments, it reads the WebView's own URL again a second later on the main thread.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Util;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using beltenix.Controls;
using WebView = Android.Webkit.WebView;
namespace beltenix.Droid.Renderers
{
    public class MyWebViewClient : WebViewClient
    {
        private readonly PaymentWebView formsElement;
        private readonly WebView nativeControl;

        public MyWebViewClient(VisualElement element, WebView control)
        {
            // The element must be a PaymentWebView; otherwise this field is null.
            formsElement = element as PaymentWebView;
            nativeControl = control;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            string newURL = request.Url.ToString();

            formsElement.CurrentUrl =  newURL;
            Console.WriteLine(newURL);

            return base.ShouldOverrideUrlLoading(view, request);
        }

        /// <summary>
        /// Called for every resource request, so CurrentUrl can end up holding a resource's URL
        /// rather than the page's.
        /// </summary>
        public override WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request)
        {
            string url = request.Url.ToString();
            formsElement.CurrentUrl =  url;

            if (!string.IsNullOrEmpty(url))
            {
                if (url.Contains("/apiweb/checkout/status") || url.Contains("static.liqpay.ua/promo/"))
                {
                    // The delay and the main-thread call let CurrentUrl settle on view.Url, which
                    // is read on the UI thread.
                    Task.Run(async () =>
                    {
                        await Task.Delay(1000);
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            formsElement.CurrentUrl =  view.Url;
                            Console.WriteLine(view.Url);
                        });
                    }).ConfigureAwait(false);
                }
            }
            Console.WriteLine(formsElement.CurrentUrl);

            return base.ShouldInterceptRequest(view, request);
        }
    }
}
