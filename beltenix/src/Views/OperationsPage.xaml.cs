/*
 * Lists a cargo's operations and lets the user open one for details or switch to a multi-select
 * mode to pay several at once. A popup menu drives the mode by swapping its item list between a
 * single select entry and pay/cancel entries. Each choice toggles view model flags for
 * radio-button visibility and pull-to-refresh. A tapped row is then either toggled for payment or
 * opened in a details page, depending on the radio-button flag.
 */
using System;
using System.Collections.Generic;
using beltenix.Models;
using beltenix.ViewModels;
using Xam.Plugin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OperationsPage : BaseContentPage
    {
        /// <summary>
        /// Static, so one event is shared by every page instance; it starts unsignaled.
        /// </summary>
        public static System.Threading.ManualResetEvent LoadData = new System.Threading.ManualResetEvent(false);
        PopupMenu popupMenu;

        public OperationsPage(Guid cargoId, string cargoNumber, List<Operation> operations)
        {
            InitializeComponent();
            BindingContext = new OperationsPageViewModel(cargoId, cargoNumber, operations);
            // Same object just assigned, kept in a local so the menu handler below can capture it.
            var vm = BindingContext as OperationsPageViewModel;
            popupMenu = new PopupMenu
            {
                BindingContext = BindingContext,
                ItemsSource = new List<string> { "Выбрать несколько операций" }
            };
            // Items are matched by exact text, so the switch cases must equal the ItemsSource
            // strings character for character.
            popupMenu.OnItemSelected += item =>
            {
                switch (item)
                {
                    case "Выбрать несколько операций":
                        popupMenu.ItemsSource = new List<string> { "Оплатить выбранные операции", "Отменить выбор" };
                        vm.DisableUnselectableOperations();
                        vm.RadioButtonsVisibility = true;
                        vm.UnpaidOperationsPullToRefresh = false;
                        break;
                    case "Отменить выбор":
                        popupMenu.ItemsSource = new List<string> { "Выбрать несколько операций" };
                        vm.RadioButtonsVisibility = false;
                        vm.CancelSelection();
                        vm.UnpaidOperationsPullToRefresh = true;
                        break;
                    // Paying clears the selection but leaves the pay/cancel menu and the radio
                    // buttons as they were.
                    case "Оплатить выбранные операции":
                        vm.PaySelectedOperations();
                        vm.CancelSelection();
                        break;
                }
            };
        }

        void SettingsButtonTapped(object sender, EventArgs e)
        {
            popupMenu?.ShowPopup(sender as View);
        }

        async void GoToDetails(object sender, ItemTappedEventArgs e)
        {
            // In selection mode a tap marks the item for payment instead of navigating.
            if ((BindingContext as OperationsPageViewModel).RadioButtonsVisibility == true)
            {
                (BindingContext as OperationsPageViewModel).CheckPaymentOperation(e.Item);
            }
            else if ((BindingContext as OperationsPageViewModel).RadioButtonsVisibility == false)
            {
                // Rows are assumed to wrap an Operation in SelectableData; the list's highlighted
                // selection is then cleared before navigating.
                var operation = (e.Item as SelectableData<Operation>).Data;
                (sender as ListView).SelectedItem = null;
                await Navigation.PushAsync(new OperationDetailsPage(operation)
                {
                    Title = operation.SxNumber
                });
            }
        }

        void OnBackNavigation(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
