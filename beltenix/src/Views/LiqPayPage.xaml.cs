/*
 * Shows a payment page whose bindings run against its own LiqPayPageViewModel, created in the
 * private constructor. The public constructor passes the amount, description, operation
 * identifiers and a string callback to that view model.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using beltenix.ViewModels;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiqPayPageView : BaseContentPage
    {
        private LiqPayPageView()
        {
            InitializeComponent();

            this.BindingContext = new LiqPayPageViewModel();
        }

        /// <summary>
        /// Chaining to this() must happen first, because the view model does not exist until it
        /// runs and each cast below would otherwise yield null.
        /// </summary>
        public LiqPayPageView(decimal amount, string paymentDescription, List<string> paymentOperationIdentifiers, Action<string> paymentFinishedAction):this()
        {
            (BindingContext as LiqPayPageViewModel).Amount = amount;
            (BindingContext as LiqPayPageViewModel).PaymentDescription = paymentDescription;
            (BindingContext as LiqPayPageViewModel).PaymentOperationIdentifiers = paymentOperationIdentifiers;
            (BindingContext as LiqPayPageViewModel).FinishedPaymentAction = paymentFinishedAction;
        }
    }
}
