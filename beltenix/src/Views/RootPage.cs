/*
 * Builds the app's main tabbed screen from four tabs, each wrapped in a navigation page, and keeps
 * a red badge on the third tab counting the fetched operations that are not completed. The count
 * is loaded once at construction and refreshed by MessagingCenter messages: one carries a ready
 * list, the other triggers a new fetch. A created-cargo message switches to the first tab and
 * opens details for the id it carries.
 */
using System;
using Plugin.Settings;
using Xamarin.Forms;
using System.Linq;
using System.Collections.Generic;
using beltenix.Extensions;
using beltenix.Models;
using beltenix.Services;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    public sealed class RootPage : TabbedPage
    {
        private readonly OperationsService operationsService;
        /// <summary>
        /// Field initializers run before the constructor body, so all four tabs exist when it adds
        /// them.
        /// </summary>
        private readonly Page cargoTab = CreateNavigatableTab(new CargoPage());
        private readonly Page calculatorTab = CreateNavigatableTab(new CalcPage());

        private readonly Page operationsTab =
            CreateNavigatableTab(new FinancialOperationsView());

        private readonly Page miscellaneousTab =
            CreateNavigatableTab(new MiscellaneousPage());

        public RootPage()
        {
            // The add order fixes the indexes used below: Children[0] is the cargo tab and
            // Children[2] the operations tab that carries the badge.
            Children.Add(cargoTab);
            Children.Add(calculatorTab);
            Children.Add(operationsTab);
            Children.Add(miscellaneousTab);

            operationsService = new OperationsService();
            
            Children[2].SetBadgeColor(Color.FromHex("#F44336"));
            // The fetch returns an empty list on failure; the badge is set on the main thread.
            operationsService.GetUserOperations().ContinueWith(obj => { Device.BeginInvokeOnMainThread(() => SetBadgeCount(obj.Result)); });
            ActiveIconColor = Color.Black;
            NavigationPage.SetHasNavigationBar(this, false);
            BarBackgroundColor = Color.White;
            Title = "main page";
            MessagingCenter.Subscribe<string>(this, "CreatedCargo", sender =>
            {
                Application.Current.Properties["NeedRefresh"] = true;
                CurrentPage = Children[0];
                // The sender string must be in Guid format, or the Guid constructor throws.
                Children[0].Navigation.PushAsync(new DetailsPage(new Guid(sender)));
            });
            
            // This message already carries the list, so the count is recomputed without calling
            // the service.
            MessagingCenter.Subscribe<List<Operation>>(this, "UnpaidCargoOperationsAmountUpdate", obj => { SetBadgeCount(obj); });

            MessagingCenter.Subscribe<object>(this, "UnpaidCargoOperationsAmountUpdatePaid", obj =>
            {
                operationsService.GetUserOperations().ContinueWith(result => { Device.BeginInvokeOnMainThread(() => SetBadgeCount(result.Result)); });
            });
        }

        /// <summary>
        /// Backing bindable property for ActiveIconColor; its default is default(Color) until the
        /// constructor sets black.
        /// </summary>
        public static readonly BindableProperty ActiveIconColorProperty =
            BindableProperty.Create(
                "ActiveIconColor", typeof(Color),
                typeof(RootPage), default(Color));

        public Color ActiveIconColor
        {
            get => (Color) GetValue(ActiveIconColorProperty);
            set => SetValue(ActiveIconColorProperty, value);
        }

        /// <summary>
        /// Icon and title are copied once at creation, so later changes on the inner page do not
        /// reach the tab.
        /// </summary>
        private static Page CreateNavigatableTab(Page page)
        {
            return new NavigationPage(page)
            {
                Icon = page.Icon,
                Title = page.Title
            };
        }
        
        private void SetBadgeCount(List<Operation> availableOperations)
        {
            // For operations whose SxCompleted values are false, true and false, the badge shows
            // 2; an empty list shows 0.
            var unpaidOperationsCount = availableOperations.Count(x => !x.SxCompleted);

            Children[2].SetBadgeCount(unpaidOperationsCount);
        }
    }
}
