/*
 * Backs the finances tab. LoadOperations fetches the user's operations and profile. It splits the
 * operations by SxCompleted into a plain paid list and a selectable unpaid list, and the base
 * class works on the unpaid list through SelectableOperations. It also sets the balance, sets each
 * list's empty state, clears the refresh flag, and broadcasts the full operation list. Loading
 * happens on pull-to-refresh, on first appearance, or when the shared refresh flag is set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using beltenix.Models;
using beltenix.Services;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    /// <summary>
    /// The finances tab: the balance, the paid operations and the unpaid ones to select and pay.
    /// </summary>
    public class FinancialOperationsViewModel : OperationsSelectionViewModel
    {
        private readonly OperationsService operationsService;
        private readonly UserProfileService userProfileService;

        private bool showFinancialData;
        public bool ShowFinancialData
        {
            get => showFinancialData;
            // This is true only when the profile was returned. Otherwise the balance shows 0.
            set => SetValue(ref showFinancialData, value);
        }

        private bool canShowSettings;
        public bool CanShowSettings
        {
            get => canShowSettings;
            set => SetValue(ref canShowSettings, value);
        }

        private decimal userBalance;
        public decimal UserBalance
        {
            get => userBalance;
            set => SetValue(ref userBalance, value);
        }

        private List<Operation> oldOperations;
        public List<Operation> OldOperations
        {
            get => oldOperations;
            set => SetValue(ref oldOperations, value);
        }

        private List<SelectableData<Operation>> newOperations;
        public List<SelectableData<Operation>> NewOperations
        {
            get => newOperations;
            set => SetValue(ref newOperations, value);
        }

        // "Empty" or "NotEmpty", the StateConditions of each tab.
        private string oldOperationsListConditions;
        public string OldOperationsListConditions
        {
            get => oldOperationsListConditions;
            set => SetValue(ref oldOperationsListConditions, value);
        }

        private string newOperationsListConditions;
        public string NewOperationsListConditions
        {
            get => newOperationsListConditions;
            set => SetValue(ref newOperationsListConditions, value);
        }

        public ICommand RefreshOperationsCommand => new Command(async () =>
        {
            // IsListRefreshing is set around the load, so the pull-to-refresh indicator stops once
            // it finishes.
            IsListRefreshing = true;
            await LoadOperations();
            IsListRefreshing = false;
        });

        /// <summary>
        /// The base class takes its selectable operations from the unpaid list.
        /// </summary>
        protected override IEnumerable<SelectableData<Operation>> SelectableOperations => NewOperations;

        public FinancialOperationsViewModel()
        {
            operationsService = new OperationsService();
            userProfileService = new UserProfileService();
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            Application.Current.Properties.TryGetValue("FinancialNeedToRefresh", out var needToRefresh);
            // A missing or non-bool flag counts as false. The first appearance always loads,
            // because NewOperations is still null.
            if (NewOperations == null || needToRefresh as bool? == true)
            {
                using (UserDialogs.Instance.Loading("Loading"))
                {
                    await LoadOperations();
                }
            }
        }

        protected override async Task LoadOperations()
        {
            var operations = await operationsService.GetUserOperations();
            var user = await userProfileService.GetUserInformationAsync();
            ShowFinancialData = user != null;
            UserBalance = user?.SxBalance ?? 0;
            OldOperations = operations.Where(x => x.SxCompleted).ToList();
            NewOperations = operations.Where(x => !x.SxCompleted).Select(x => new SelectableData<Operation>(x)).ToList();
            OldOperationsListConditions = OldOperations.Count == 0 ? "Empty" : "NotEmpty";
            NewOperationsListConditions = NewOperations.Count == 0 ? "Empty" : "NotEmpty";
            // The flag is cleared only after a finished load, so a later appearance reloads only
            // if it is set again.
            Application.Current.Properties["FinancialNeedToRefresh"] = false;
            // Listeners receive every operation, paid and unpaid, under this message name.
            MessagingCenter.Send(operations, "UnpaidCargoOperationsAmountUpdate");
        }
    }
}
