using Xamarin.Forms;

namespace beltenix.Views
{
    public class BaseContentPage : ContentPage
    {
        public BaseContentPage() : base()
        {
            // Every derived page starts with the navigation bar hidden.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is IViewActionsHandler vmAppear)
            {
                vmAppear.OnAppearing();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (BindingContext is IViewActionsHandler vmDisappear)
            {
                vmDisappear.OnDisappearing();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is IViewActionsHandler vm)
            {
                // Each new context that implements IViewActionsHandler gets this page's
                // navigation; any other context is skipped without error.
                vm.Navigation = Navigation;
            }
        }
    }
}
