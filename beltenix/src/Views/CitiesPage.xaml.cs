/*
 * Shows a city picker whose view model receives the selection callback and branch-only flag, and
 * spins a loading image while the page is visible. OnAppearing starts the spin loop with a token
 * from the shared source, and OnDisappearing cancels that source and clears it, so the next
 * appearance creates a fresh one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using beltenix.Controls;
using beltenix.Models;
using beltenix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CitiesPage : BaseContentPage
    {
        public CitiesPage(Action<City> action, bool branchOnly = false)
        {
            InitializeComponent();
            BindingContext = new CitiesPageViewModel(action, branchOnly);
        }

        CancellationTokenSource cancellationTokenSource;
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (cancellationTokenSource == null)
            {
                cancellationTokenSource = new CancellationTokenSource();
            }

            var token = cancellationTokenSource.Token;
            await RotateElement(LoadingImage, token);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            cancellationTokenSource.Cancel();
            cancellationTokenSource = null;
        }

        async Task RotateElement(VisualElement element, CancellationToken cancellation)
        {
            while (!cancellation.IsCancellationRequested)
            {
                await element.RotateTo(360, 800, Easing.Linear);
                // Snapping back to 0 instantly lets the next RotateTo(360) turn a full circle
                // again; cancellation is only checked between turns.
                await element.RotateTo(0, 0);
            };
        }
    }
}
