/*
 * Shows the branch list for one city through a view model given the selection callback and city
 * id, and spins a loading image while the page is visible.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using beltenix.Models;
using beltenix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    public partial class BranchesPage : BaseContentPage
    {
        /// <summary>
        /// Made on appearing and cancelled and cleared on disappearing, so each visit spins with a
        /// fresh token.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        public BranchesPage(Action<MeestBranch> action, Guid cityId)
        {
            InitializeComponent();
            BindingContext = new BranchesPageViewModel(action, cityId);
        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (cancellationTokenSource == null)
            {
                cancellationTokenSource = new CancellationTokenSource();
            }
            var cancellation = cancellationTokenSource.Token;
            await RotateElement(LoadingImage, cancellation);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            cancellationTokenSource.Cancel();
            cancellationTokenSource = null;
        }

        async Task RotateElement(VisualElement element, CancellationToken cancellation)
        {
            // Cancellation is checked only between turns, so a turn in progress finishes first.
            while (!cancellation.IsCancellationRequested) {
                await element.RotateTo(360, 800, Easing.Linear);
                // Resets to 0 instantly; otherwise the next RotateTo(360) would start at 360 and
                // not move.
                await element.RotateTo(0, 0);
            }
        }
    }
}
