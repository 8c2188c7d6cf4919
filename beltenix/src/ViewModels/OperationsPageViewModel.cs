/*
 * Lists one cargo's operations and plugs them into OperationsSelectionViewModel through
 * SelectableOperations and LoadOperations. The list starts from the operations passed in. A
 * pull-to-refresh or a finished LiqPay payment replaces it with a fresh fetch by cargo id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using beltenix.Models;
using beltenix.Services;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    /// <summary>
    /// One cargo's operations, paid and unpaid, with the same selection for payment as the finances tab.
    /// </summary>
    public class OperationsPageViewModel : OperationsSelectionViewModel
    {
        private readonly OperationsService operationsService;
        private readonly Guid cargoId;

        private List<SelectableData<Operation>> cargoOperationList;
        public List<SelectableData<Operation>> CargoOperationList
        {
            get => cargoOperationList;
            set => SetValue(ref cargoOperationList, value);
        }

        /// <summary>
        /// IsListRefreshing is held true only while the fetch runs, so the pull-to-refresh spinner
        /// stops when it ends.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
            IsListRefreshing = true;
            await LoadOperations();
            IsListRefreshing = false;
        });

        /// <summary>
        /// The base class reads and updates rows through this property, so it always sees the
        /// current list instance.
        /// </summary>
        protected override IEnumerable<SelectableData<Operation>> SelectableOperations => CargoOperationList;

        public OperationsPageViewModel(Guid cargoId, string cargoNumber, List<Operation> operations)
        {
            operationsService = new OperationsService();
            this.cargoId = cargoId;
            paymentDescription = $"Оплата операций по грузу {cargoNumber}";
            // paymentDescription is set before any payment, replacing the base class default
            // "Оплата операций" with a text naming this cargo.
            CargoOperationList = operations.Select(x => new SelectableData<Operation>(x)).ToList();
        }

        protected override async Task LoadOperations()
        {
            var operations = await operationsService.GetOperationsByRequestId(cargoId);
            // Every row is a new wrapper, so all ticks and dimming from the earlier selection are
            // gone after a reload.
            CargoOperationList = operations.Select(x => new SelectableData<Operation>(x)).ToList();
            // The badge counts all the user's operations, so RootPage loads them again.
            MessagingCenter.Send<object>(this, "UnpaidCargoOperationsAmountUpdatePaid");
        }
    }
}
