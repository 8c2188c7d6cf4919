/*
 * Lists the user's stored cargos. On every appearance it fetches pages filtered on SxStoraged
 * until a short page arrives, shows them all with an empty state when there are none, and opens a
 * tapped cargo's details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using beltenix.Controls;
using beltenix.Models.Cargos;
using beltenix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    /// <summary>
    /// The user's cargos kept on storage (the "Хранение" service), all pages of them.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavedCargosPageView : BaseContentPage
    {
        private readonly CargoService cargoService = new CargoService();

        public SavedCargosPageView()
        {
            InitializeComponent();
            ((ClickableStackLayout)NavigationBar.LeftToolbarItems.First()).Command = new Command(() => Navigation.PopAsync());
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            using (UserDialogs.Instance.Loading())
            {
                var cargos = new List<Cargo>();
                List<Cargo> page;
                // Each request skips the cargos already gathered. For example, with ITEMS_PER_LOAD
                // of 20 and 45 stored cargos, the pages hold 20, 20 and 5, and the short last page
                // ends the loop.
                do
                {
                    page = await cargoService.GetFilteredCargoRequestes(cargos.Count, Constants.ITEMS_PER_LOAD, "(SxStoraged eq true)");
                    cargos.AddRange(page);
                }
                while (page.Count == Constants.ITEMS_PER_LOAD);

                CargosList.ItemsSource = cargos;
                // The empty state is set on each load, so it hides again once any stored cargo
                // exists.
                EmptyState.IsVisible = cargos.Count == 0;
            }
        }

        private async void GoToDetails(object sender, ItemTappedEventArgs e)
        {
            var cargo = (Cargo)e.Item;
            ((ListView)sender).SelectedItem = null;
            await Navigation.PushAsync(new DetailsPage(cargo) { Title = cargo.SxNumber });
        }
    }
}
