/*
 * Shared payment-selection logic for operation lists. Subclasses provide the list and its reload.
 * This class decides which rows may be ticked, toggles them, and sends the ticked ones to LiqPay
 * as one payment. After LiqPay reports back, the list is reloaded through LoadOperations.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using beltenix.Helpers;
using beltenix.Models;
using beltenix.Views;

namespace beltenix.ViewModels
{
    /// <summary>
    /// The "⋮" menu's selection of operations to pay together: only unpaid operations in UAH (the
    /// currency LiqPay is paid in), whose sum in USD stays within Constants.MAX_PAYMENT_LIMIT.
    /// </summary>
    public abstract class OperationsSelectionViewModel : BaseViewModel
    {
        protected string paymentDescription = "Оплата операций";

        private bool radioButtonsVisibility;
        public bool RadioButtonsVisibility
        {
            get => radioButtonsVisibility;
            set => SetValue(ref radioButtonsVisibility, value);
        }

        private bool unpaidOperationsPullToRefresh = true;
        public bool UnpaidOperationsPullToRefresh
        {
            get => unpaidOperationsPullToRefresh;
            set => SetValue(ref unpaidOperationsPullToRefresh, value);
        }

        private bool isListRefreshing;
        public bool IsListRefreshing
        {
            get => isListRefreshing;
            set => SetValue(ref isListRefreshing, value);
        }

        protected abstract IEnumerable<SelectableData<Operation>> SelectableOperations { get; }

        protected abstract Task LoadOperations();

        /// <summary>
        /// The currency is matched only by the exact name "UAH"; an operation with no Currency is
        /// never payable online.
        /// </summary>
        public static bool CanPayOnline(Operation operation)
        {
            return !operation.SxCompleted && operation.Currency?.Name == "UAH";
        }

        /// <summary>
        /// A ticked row always stays selectable so it can be unticked. Another row is enabled only
        /// if it is payable online and its SxAmountBase still fits under the limit. For example,
        /// with a limit of 1000 and 700 already ticked, a 200 row stays enabled and a 400 row is
        /// dimmed to half opacity.
        /// </summary>
        public void DisableUnselectableOperations()
        {
            var operations = SelectableOperations?.ToList() ?? new List<SelectableData<Operation>>();
            var selectedAmount = operations.Where(x => x.IsSelected).Sum(x => x.Data.SxAmountBase);
            foreach (var operation in operations)
            {
                operation.CanSelect = operation.IsSelected
                    || CanPayOnline(operation.Data) && selectedAmount + operation.Data.SxAmountBase <= Constants.MAX_PAYMENT_LIMIT;
                operation.BackgroundOpacity = operation.CanSelect ? 1 : 0.5;
            }
        }

        public void CheckPaymentOperation(object item)
        {
            // The rows are recomputed before the toggle so the CanSelect check uses the current
            // sum, and again after it so the other rows follow the new sum.
            DisableUnselectableOperations();
            if (item is SelectableData<Operation> operation && operation.CanSelect)
            {
                operation.IsSelected = !operation.IsSelected;
                DisableUnselectableOperations();
            }
        }

        public void CancelSelection()
        {
            // Every row is enabled again, including rows in other currencies, until the next
            // DisableUnselectableOperations call dims them.
            foreach (var operation in SelectableOperations ?? Enumerable.Empty<SelectableData<Operation>>())
            {
                operation.IsSelected = false;
                operation.CanSelect = true;
                operation.BackgroundOpacity = 1;
            }
        }

        public async void PaySelectedOperations()
        {
            var selected = SelectableOperations?.Where(x => x.IsSelected).Select(x => x.Data).ToList();
            // With nothing ticked, or no list at all, only a toast is shown and LiqPay is not
            // opened.
            if (selected.IsNullOrEmpty())
            {
                UserDialogs.Instance.Toast("Выберите операции для оплаты");
                return;
            }

            // The charge is the sum of SxAmount, while the limit was checked on SxAmountBase. The
            // callback ignores the status and just reloads the list.
            await Navigation.PushModalAsync(new LiqPayPageView(
                selected.Sum(x => x.SxAmount),
                $"{paymentDescription}: {string.Join(", ", selected.Select(x => x.SxNumber))}",
                selected.Select(x => x.Id.ToString()).ToList(),
                async status => await LoadOperations()));
        }
    }
}
