/*
 * A base page that hides the navigation bar and passes page lifecycle events to a binding context
 * that implements IViewActionsHandler. When the binding context changes, that context is given the
 * page's Navigation, so the context can navigate once it is attached. The back button can be
 * delayed by a bindable number of milliseconds before the page pops itself. The page can also pad
 * its bottom by the iOS bottom safe-area inset each time its size is allocated.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace beltenix.Views
{
    public class BaseContentPage : ContentPage
    {
        /// <summary>
        /// With the default of 0, back presses get the base behavior and no delay.
        /// </summary>
        public static readonly BindableProperty NavigatingBackInDurationProperty =
            BindableProperty.Create(nameof(NavigatingBackInDuration), typeof(int), typeof(BaseContentPage), 0);

        public static readonly BindableProperty ApplyBottomPaddingProperty =
            BindableProperty.Create(nameof(ApplyBottomPadding), typeof(bool), typeof(BaseContentPage), false);

        /// <summary>
        /// Milliseconds the device's back button waits before it leaves the page.
        /// </summary>
        public int NavigatingBackInDuration
        {
            get => (int)GetValue(NavigatingBackInDurationProperty);
            set => SetValue(NavigatingBackInDurationProperty, value);
        }

        /// <summary>
        /// Pads the page's bottom by the screen's bottom safe area.
        /// </summary>
        public bool ApplyBottomPadding
        {
            get => (bool)GetValue(ApplyBottomPaddingProperty);
            set => SetValue(ApplyBottomPaddingProperty, value);
        }

        public BaseContentPage() : base()
        {
            // Every derived page starts with the navigation bar hidden.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A context that does not implement the interface is simply not notified.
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

        protected override bool OnBackButtonPressed()
        {
            // Zero or negative durations fall through to the default back handling.
            if (NavigatingBackInDuration <= 0)
            {
                return base.OnBackButtonPressed();
            }

            // With 300, the timer fires once after 300 ms because the callback returns false.
            // Returning true right away marks the press as handled, so the page stays until
            // PopAsync runs.
            Device.StartTimer(TimeSpan.FromMilliseconds(NavigatingBackInDuration), () =>
            {
                Navigation.PopAsync();
                return false;
            });
            return true;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (ApplyBottomPadding)
            {
                // Only the bottom is replaced; the left, top and right padding keep their current
                // values, and the inset is read again on every allocation.
                Padding = new Thickness(Padding.Left, Padding.Top, Padding.Right, On<iOS>().SafeAreaInsets().Bottom);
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
