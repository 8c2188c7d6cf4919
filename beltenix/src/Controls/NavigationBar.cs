/*
 * Builds a 56-high grid with three columns (left items, the centre, right items) above a 1-high
 * bottom line and a 2-high shadow. Each part is bound to this view's own properties. The title
 * label and the central items share the centre column, so if both are given they overlap. A
 * SafeAreaPaddingEffect with a top inset is attached at construction, and it is removed or
 * re-added as HasSafeAreaPadding changes. Setting NavigatingBackInDuration is what builds the back
 * button, so it is suppressed only when left items are already present at that moment.
 */
using System;
using System.Collections.Generic;
using beltenix.Effects;
using Xamarin.Forms;

namespace beltenix.Controls
{
    /// <summary>
    /// The page's own top bar: left toolbar items, the title or the central items, right toolbar
    /// items. A bar with NavigatingBackInDuration set and no left items gets a back button that
    /// pops the page after that many milliseconds.
    /// </summary>
    public class NavigationBar : ContentView
    {
        /// <summary>
        /// The title label stays hidden while the title is null or empty, which leaves the centre
        /// column to the central items.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(NavigationBar),
                propertyChanged: (bindable, oldValue, newValue) => ((NavigationBar)bindable).titleLabel.IsVisible = !string.IsNullOrEmpty((string)newValue));
        public static readonly BindableProperty TitleColorProperty =
            BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(NavigationBar), Color.White);
        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(NavigationBar), true);
        /// <summary>
        /// The default is true, matching the effect the constructor adds. The callback runs only
        /// when the value changes, so the constructor has to add the effect itself.
        /// </summary>
        public static readonly BindableProperty HasSafeAreaPaddingProperty =
            BindableProperty.Create(nameof(HasSafeAreaPadding), typeof(bool), typeof(NavigationBar), true, propertyChanged: OnHasSafeAreaPaddingChanged);
        public static readonly BindableProperty ShowBottomLineProperty =
            BindableProperty.Create(nameof(ShowBottomLine), typeof(bool), typeof(NavigationBar), false);
        /// <summary>
        /// The starting value is 0. Setting 0 again raises no change, so no back button appears.
        /// Any change while the left items are empty builds the button. Later changes find that
        /// button present and return early, but each tap reads the current value.
        /// </summary>
        public static readonly BindableProperty NavigatingBackInDurationProperty =
            BindableProperty.Create(nameof(NavigatingBackInDuration), typeof(int), typeof(NavigationBar), 0, propertyChanged: OnNavigatingBackInDurationChanged);

        /// <summary>
        /// Spacing 0 in all three side and central stacks, so toolbar items sit edge to edge and
        /// their own margins set the gaps.
        /// </summary>
        private readonly StackLayout leftLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        private readonly StackLayout centralLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Spacing = 0 };
        private readonly StackLayout rightLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        private readonly Label titleLabel = new Label
        {
            FontSize = 20,
            IsVisible = false,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            LineBreakMode = LineBreakMode.TailTruncation
        };
        /// <summary>
        /// One instance is kept in a field so that Effects.Remove can later find the very object
        /// that was added.
        /// </summary>
        private readonly SafeAreaPaddingEffect safeAreaPaddingEffect = new SafeAreaPaddingEffect { AddTopInset = true };

        public NavigationBar()
        {
            titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            titleLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(TitleColor), source: this));

            // Hidden by default, because ShowBottomLine is false. The shadow below it is shown by
            // default, as black at 12% opacity.
            var bottomLine = new BoxView { HeightRequest = 1, Color = Color.FromHex("#E9E9E9") };
            bottomLine.SetBinding(IsVisibleProperty, new Binding(nameof(ShowBottomLine), source: this));
            var shadow = new BoxView { HeightRequest = 2, Color = Color.Black, Opacity = 0.12 };
            shadow.SetBinding(IsVisibleProperty, new Binding(nameof(HasShadow), source: this));

            // The Auto side columns take the width of their items, and the star column takes the
            // rest. The title is therefore centred in the space between them, not across the whole
            // bar, when the two sides differ in width. For example, a left side 60 wide and an
            // empty right side shift the title 30 to the right.
            var bar = new Grid
            {
                HeightRequest = 56,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            bar.Children.Add(leftLayout, 0, 0);
            bar.Children.Add(titleLabel, 1, 0);
            // Added after the title in the same cell, so the central items are drawn above the
            // title.
            bar.Children.Add(centralLayout, 1, 0);
            bar.Children.Add(rightLayout, 2, 0);

            Content = new StackLayout { Spacing = 0, Children = { bar, bottomLine, shadow } };
            // Needed because the default true for HasSafeAreaPadding never raises its change
            // callback.
            Effects.Add(safeAreaPaddingEffect);
        }

        public IList<View> LeftToolbarItems => leftLayout.Children;

        public IList<View> CentralToolBarItems => centralLayout.Children;

        public IList<View> RightToolbarItems => rightLayout.Children;

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Color TitleColor
        {
            get { return (Color)GetValue(TitleColorProperty); }
            set { SetValue(TitleColorProperty, value); }
        }

        public bool HasShadow
        {
            get { return (bool)GetValue(HasShadowProperty); }
            set { SetValue(HasShadowProperty, value); }
        }

        public bool HasSafeAreaPadding
        {
            get { return (bool)GetValue(HasSafeAreaPaddingProperty); }
            set { SetValue(HasSafeAreaPaddingProperty, value); }
        }

        public bool ShowBottomLine
        {
            get { return (bool)GetValue(ShowBottomLineProperty); }
            set { SetValue(ShowBottomLineProperty, value); }
        }

        public int NavigatingBackInDuration
        {
            get { return (int)GetValue(NavigatingBackInDurationProperty); }
            set { SetValue(NavigatingBackInDurationProperty, value); }
        }

        private static void OnHasSafeAreaPaddingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var navigationBar = (NavigationBar)bindable;
            if ((bool)newValue)
                navigationBar.Effects.Add(navigationBar.safeAreaPaddingEffect);
            else
                navigationBar.Effects.Remove(navigationBar.safeAreaPaddingEffect);
        }

        private static void OnNavigatingBackInDurationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var navigationBar = (NavigationBar)bindable;
            // Left items that exist when the duration is set suppress the back button. Items added
            // later sit beside it.
            if (navigationBar.LeftToolbarItems.Count > 0)
                return;

            var backButton = new ClickableStackLayout();
            // The horizontal margin of 20 widens the tap area around the icon. The string converts
            // implicitly to a file image source.
            backButton.Children.Add(new Image { Margin = new Thickness(20, 0), Source = "ic_back", VerticalOptions = LayoutOptions.FillAndExpand });
            // The timer callback returns false, so it fires once. A duration of 300 pops the page
            // 300 ms after the tap. Each tap starts its own timer and its own pop.
            backButton.ItemTapped += (sender, e) => Device.StartTimer(TimeSpan.FromMilliseconds(navigationBar.NavigatingBackInDuration), () =>
            {
                // Uses the navigation of the page this bar is on. The returned task is not
                // awaited.
                navigationBar.Navigation.PopAsync();
                return false;
            });
            navigationBar.LeftToolbarItems.Add(backButton);
        }
    }
}
