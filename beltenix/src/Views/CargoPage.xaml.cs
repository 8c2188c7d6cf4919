/*
 * Drives a cargo list page inside a slide-over menu container. It hides the navigation bar,
 * installs the filter item templates and opens a details page for a tapped cargo. It relays
 * appearing, disappearing and navigation to a view model that implements the actions interface,
 * and gives the view model delegates that show and hide the menu. On non-Android platforms it
 * spins a loading image until the page disappears.
 */
#pragma warning disable CA1416

using System;
using System.Threading;
using System.Threading.Tasks;
using SlideOverKit;
using beltenix.Models.Cargos;
using beltenix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CargoPage : MenuContainerPage
    {
        /// <summary>
        /// Created on appearing, then cancelled and dropped on disappearing, so each visible period
        /// gets a fresh token for the spin loop.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        public CargoPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            SelectedFiltersView.ItemTemplate = CreateFilterItemTemplate();
            BindableLayout.SetItemTemplate(FiltersLayout, FilterItemTemplate);
        }
       
        private async void GoToDetails(object sender, ItemTappedEventArgs itemTappedEventArgs)
        {
            try
            {
                var cargo = itemTappedEventArgs.Item as Cargo;

                ((ListView) sender).SelectedItem = null;
                await Navigation.PushAsync(new DetailsPage(cargo)
                {
                    Title = cargo.SxNumber
                });
            }
            catch (Exception)
            {
            }
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is IViewActionsHandler vm)
                vm.OnAppearing();

            if (cancellationTokenSource == null)
                cancellationTokenSource = new CancellationTokenSource();

            CancellationToken cancellationToken = cancellationTokenSource.Token;

            // The spin loop is awaited here, so this method only completes once the token is
            // cancelled.
            if (Device.RuntimePlatform != Device.Android)
                await RotateElement(LoadingImageIos, cancellationToken);
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (BindingContext is IViewActionsHandler vm)
                vm.OnDisappearing();

            // Setting the field to null makes the next OnAppearing create a new source.
            cancellationTokenSource.Cancel();
            cancellationTokenSource = null;
        }

        protected override  void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is IViewActionsHandler vm)
                vm.Navigation = Navigation;

            if (BindingContext is CargoPageViewModel model)
            {
                // Lambdas let the view model open and close the slide-over menu without holding a
                // page reference.
                model.ShowMenu = () => ShowMenu();
                model.HideMenu = () => HideMenu();
            }
            
        }

        async Task RotateElement(VisualElement element, CancellationToken cancellation)
        {
            while (!cancellation.IsCancellationRequested)
            {
                // Each pass spins one full turn in 800 ms, then snaps back to 0 so the next 360
                // rotation animates again. Cancellation is checked only between passes.
                await element.RotateTo(360, 800, Easing.Linear);
                await element.RotateTo(0, 0);
            }
        }
    }
}
