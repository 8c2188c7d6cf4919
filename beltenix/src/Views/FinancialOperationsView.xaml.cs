/*
 * Runs the financial operations page and its multi-select payment mode, with a
 * FinancialOperationsViewModel as the shared binding context. The popup menu's item list acts as a
 * small state machine: "Выбрать несколько операций" switches it to the pay and cancel items and
 * turns selection mode on, and either of those switches it back. The settings button opens the
 * menu, and the view model's CanShowSettings follows the selected tab. Item taps toggle an item's
 * selection while in selection mode and otherwise open OperationDetailsPage.
 */
using System;
using System.Collections.Generic;
using Xam.Plugin;
using Plugin.FirebasePushNotification;
using beltenix.Models;
using beltenix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using beltenix.Extensions;
using beltenix.Helpers;
using TabItem = Xam.Plugin.TabView.TabItem;
using beltenix.Controls;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinancialOperationsView : BaseContentPage
    {
        public FinancialOperationsView()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new FinancialOperationsViewModel();
            // The handlers below use this captured reference.
            var vm = BindingContext as FinancialOperationsViewModel;

            // The popup shares the page's binding context, so bindings inside it resolve against
            // the same view model.
            popupMenu = new Xam.Plugin.PopupMenu
            {
                ItemsSource = new List<string>
                {
                    "Выбрать несколько операций"
                },
                BindingContext = BindingContext
            };

            popupMenu.OnItemSelected += (string item) =>
            {
                // Cases match the displayed strings exactly, so any text in an ItemsSource list
                // must stay identical to its case label.
                switch (item)
                {
                    case "Выбрать несколько операций":
                        popupMenu.ItemsSource = new List<string>
                        {
                            "Оплатить выбранные операции",
                            "Отменить выбор"
                        };
                        // Entering selection mode disables operations that cannot be selected,
                        // shows the radio buttons and turns off pull-to-refresh on the unpaid
                        // list.
                        vm.DisableUnselectableOperations();
                        vm.RadioButtonsVisibility = true;
                        vm.UnpaidOperationsPullToRefresh = false;
                        break;
                    case "Отменить выбор":
                        popupMenu.ItemsSource = new List<string>
                        {
                            "Выбрать несколько операций",
                        };
                        // Exactly reverses the entry branch: radio buttons hidden, selection
                        // cleared, pull-to-refresh restored.
                        vm.RadioButtonsVisibility = false;
                        vm.CancelSelection();
                        vm.UnpaidOperationsPullToRefresh = true;
                        break;
                    case "Оплатить выбранные операции":
                        // Selection is cleared after the pay call returns, and selection mode is
                        // left as "Отменить выбор" leaves it.
                        vm.PaySelectedOperations();
                        vm.RadioButtonsVisibility = false;
                        vm.CancelSelection();
                        vm.UnpaidOperationsPullToRefresh = true;
                        popupMenu.ItemsSource = new List<string>
                        {
                            "Выбрать несколько операций"
                        };
                        break;
                }
            };

            FinancialTabBar.PropertyChanged += (sender, e) =>
            {
                // Only the second tab (index 1) enables settings; switching to index 0 sets
                // CanShowSettings back to false.
                if (e.PropertyName == "SelectedTabIndex")
                {
                    (BindingContext as FinancialOperationsViewModel).CanShowSettings =
                        FinancialTabBar.SelectedTabIndex == 1;
                }
            };
        }

        private void SettingsButtonTapped(object sender, EventArgs e)
        {
            // The popup is anchored to the tapped view.
            popupMenu?.ShowPopup(sender as View);
        }

        private Xam.Plugin.PopupMenu popupMenu;

        private async void GoToDetails(object sender, ItemTappedEventArgs e)
        {
            // In selection mode a tap toggles the item through CheckPaymentOperation and never
            // navigates.
            if ((BindingContext as FinancialOperationsViewModel).RadioButtonsVisibility == true)
            {
                (BindingContext as FinancialOperationsViewModel).CheckPaymentOperation(e.Item);
                return;
            }
          
            try
            {
                // Items in this list are SelectableData<Operation> wrappers; Data unwraps the
                // Operation, and the selection is cleared so the same row can be tapped again.
                var operation = (e.Item as SelectableData<Operation>).Data;
              
                ((ListView) sender).SelectedItem = null;
                await Navigation.PushAsync(new OperationDetailsPage(operation)
                {
                    Title = operation.SxNumber
                });

            }
            catch (Exception)
            {

            }
         
        }


        private async void GoToDetailsOldOperations(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // This list holds plain Operation items, with no wrapper and no selection-mode
                // check.
                var operation = e.Item as Operation;
                ((ListView) sender).SelectedItem = null;
                await Navigation.PushAsync(new OperationDetailsPage(operation)
                {
                    Title = operation.SxNumber
                });
            }
            catch (Exception)
            {
            }
          
        }
    }
}
