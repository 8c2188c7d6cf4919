/*
 * Runs an online payment inside a web view. When the page appears, it checks that there are
 * operation identifiers and financial keys. It then asks the payment service for request markup
 * and wraps it in an HTML page that submits its form as soon as it loads. The caller must set
 * Amount, PaymentDescription and PaymentOperationIdentifiers before the page appears. Once
 * CurrentUrl is set to an address containing "/success/", the OnPropertyChanged override finishes
 * the listed operations, reports the result, flags financial data for refresh, closes the modal
 * and broadcasts a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Acr.UserDialogs;
using beltenix.Helpers;
using beltenix.Services;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    public class LiqPayPageViewModel : BaseViewModel
    {
        private readonly LiqPayService liqPayService;
        private readonly OperationsService operationsService;
        private readonly AppSettingsService settingsService;

        /// <summary>
        /// Called with a status string after a successful payment; it may be left null because the
        /// call uses the null-conditional operator.
        /// </summary>
        public Action<string> FinishedPaymentAction;

        private decimal amount;
        public decimal Amount
        {
            get => amount;
            set => SetValue(ref amount, value);
        }

        private string paymentDescription;
        public string PaymentDescription
        {
            get => paymentDescription;
            set => SetValue(ref paymentDescription, value);
        }

        /// <summary>
        /// Only the first identifier goes into the payment request, but every identifier in the
        /// list is finished on success.
        /// </summary>
        private List<string> paymentOperationIdentifiers;
        public List<string> PaymentOperationIdentifiers
        {
            get => paymentOperationIdentifiers;
            set => SetValue(ref paymentOperationIdentifiers, value);
        }

        private HtmlWebViewSource liqPayWebView;
        public HtmlWebViewSource LiqPayWebView
        {
            get => liqPayWebView;
            set => SetValue(ref liqPayWebView, value);
        }

        private string currentUrl;
        public string CurrentUrl
        {
            get => currentUrl;
            set => SetValue(ref currentUrl, value);
        }

        /// <summary>
        /// The getter builds a new Command on each read, and the pop it starts is not awaited.
        /// </summary>
        public ICommand PopModalPageCommand => new Command(
                () =>
                {
                    Navigation.PopModalAsync();
                }
            );

        public LiqPayPageViewModel()
        {
            liqPayService = new LiqPayService();
            operationsService = new OperationsService();
            settingsService = new AppSettingsService();
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            // When IsNullOrEmpty reports no identifiers, there is nothing to pay for, so the modal
            // closes before anything is loaded.
            if (PaymentOperationIdentifiers.IsNullOrEmpty())
            {
                await Navigation.PopModalAsync();
                return;
            }

            using(UserDialogs.Instance.Loading("Loading"))
            {
                var financialSettings = await settingsService.GetFinancialSettings();

                // Both keys are needed to build the request. Missing settings or an empty key show
                // an alert whose OK closes the modal. The return leaves the using block, which
                // closes the loading dialog.
                if (financialSettings == null || string.IsNullOrEmpty(financialSettings.PublicKey) || string.IsNullOrEmpty(financialSettings.PrivateKey))
                {
                    UserDialogs.Instance.Alert(new AlertConfig
                    {
                        Title = "Сервис недоступен",
                        Message = "На данный момент оплата онлайн недоступна. Проверьте соединение с интернетом и повторите попытку",
                        OkText = "OK",
                        OnAction = async () =>
                        {
                            await Navigation.PopModalAsync();
                        }
                    });
                    return;
                }

                var webViewSource = new HtmlWebViewSource();
                // The onload handler submits the first form in the document, so the markup from
                // LiqPayRequest is expected to contain one. Amount is converted from decimal to
                // double for the call, so 150.50m is passed as 150.5.
                webViewSource.Html = $@"<html>
                                  <head>
                                  </head>
                                  <body onload=""document.getElementsByTagName('form')[0].submit()"">
                                    {await liqPayService.LiqPayRequest(financialSettings.PublicKey, financialSettings.PrivateKey, Convert.ToDouble(Amount), PaymentOperationIdentifiers.First(), PaymentDescription)}
                                  </body>
                                  </html>";
                // Assigning through SetValue raises the change notification that lets a bound web
                // view pick up the new page.
                LiqPayWebView = webViewSource;
            }
        }

        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The check runs on every property change, after the base notification. Setting
            // CurrentUrl again to another success address would run the finishing steps again.
            if (propertyName == nameof(CurrentUrl) && !string.IsNullOrEmpty(CurrentUrl) && CurrentUrl.Contains("/success/"))
            {
                using (UserDialogs.Instance.Loading("Loading"))
                {
                    foreach (var opId in PaymentOperationIdentifiers)
                    {
                        // Operations are finished one at a time, in list order. new Guid throws
                        // FormatException for a string that is not a GUID, and the steps after the
                        // loop are then skipped.
                        await operationsService.FinishOperation(new Guid(opId));
                    }
                    FinishedPaymentAction?.Invoke("Выполнена");
                    Application.Current.Properties["FinancialNeedToRefresh"] = true;
                    // The modal is popped through the main page's navigation, not this view
                    // model's Navigation.
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    // The string "paid" is sent as the sender under the given message name.
                    // Subscribers must use that same name and the string sender type.
                    MessagingCenter.Send<string>("paid", "ß");
                }
            }
        }
    }
}
