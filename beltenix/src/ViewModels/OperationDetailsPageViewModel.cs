/*
 * Shows one operation's fields, read straight from the Operation model, and lets the user open its
 * cargo, the manager page or a LiqPay payment. CanPay and CashStatusName are set once in the
 * constructor. They change only when the payment callback reports a status.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using beltenix.Models;
using beltenix.Views;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    /// <summary>
    /// One operation; an unpaid one in UAH within Constants.MAX_PAYMENT_LIMIT is paid through
    /// LiqPay, one in another currency is paid with the manager's help.
    /// </summary>
    public class OperationDetailsPageViewModel : BaseViewModel
    {
        private readonly Operation operation;

        public string Title => operation.SxNumber;
        public string OperationName => operation.SxName;
        public string OperationRequestNumber => operation.Request?.SxNumber;
        public decimal Amount => operation.SxAmount;
        public decimal BaseAmount => operation.SxAmountBase;
        public string CurrencyName => operation.Currency?.Name;
        public decimal Rate => operation.SxRate;
        public DateTime OperationDate => operation.SxDateKazn;
        /// <summary>
        /// The warning appears for unpaid operations that cannot be paid online, such as an unpaid
        /// one in USD. An unpaid operation in UAH but over the limit gets neither the warning nor
        /// the pay button, since CanPayOnline is true while CanPay is false.
        /// </summary>
        public bool ShowPaymentWarning => !operation.SxCompleted && !OperationsSelectionViewModel.CanPayOnline(operation);

        private string cashStatusName;
        public string CashStatusName
        {
            get => cashStatusName;
            set => SetValue(ref cashStatusName, value);
        }

        private bool canPay;
        public bool CanPay
        {
            get => canPay;
            set => SetValue(ref canPay, value);
        }

        public ICommand NavigateBackCommand => new Command(() => Navigation.PopAsync());
        public ICommand CargoDetailsNavigationCommand => new Command(() => Navigation.PushAsync(new DetailsPage(operation.SxRequestId)));
        public ICommand ManagerNavigationCommand => new Command(() => Navigation.PushAsync(new ManagerPageView()));
        /// <summary>
        /// The operation's own SxAmount is charged, not the base amount the limit is checked on.
        /// When LiqPay calls back, the status is shown, the button is hidden, and the
        /// unpaid-operations message that OperationsPageViewModel also sends is broadcast.
        /// </summary>
        public ICommand PaymentNavigationCommand => new Command(() => Navigation.PushModalAsync(new LiqPayPageView(
            operation.SxAmount,
            $"Оплата операции {operation.SxNumber}",
            new List<string> { operation.Id.ToString() },
            status =>
            {
                CashStatusName = status;
                CanPay = false;
                MessagingCenter.Send<object>(this, "UnpaidCargoOperationsAmountUpdatePaid");
            })));

        public OperationDetailsPageViewModel(Operation operation)
        {
            this.operation = operation;
            cashStatusName = operation.CashStatus?.Name;
            // Both conditions are needed: CanPayOnline requires it to be unpaid and in UAH, and
            // SxAmountBase must not exceed Constants.MAX_PAYMENT_LIMIT.
            canPay = OperationsSelectionViewModel.CanPayOnline(operation) && operation.SxAmountBase <= Constants.MAX_PAYMENT_LIMIT;
        }
    }
}
