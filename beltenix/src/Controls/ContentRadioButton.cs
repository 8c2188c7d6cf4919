/*
 * Lays the LeftContent children in a stack beside a check image that is aligned to the right end.
 * IsChecked drives two things: the image, through OnImageChanged, and the background colour. The
 * background is saved when the button is checked and restored when it is unchecked. A tap always
 * flips IsChecked, so tapping a checked button unchecks it, and nothing in this class unchecks
 * other buttons.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace beltenix.Controls
{
    /// <summary>
    /// A row of content with a check image on its right: BorderImageSource while unchecked,
    /// CheckmarkImageSource and SelectedBackgroundColor while checked. A tap toggles IsChecked.
    /// </summary>
    [ContentProperty(nameof(LeftContent))]
    public class ContentRadioButton : ContentView
    {
        /// <summary>
        /// Two-way, so a tap that flips IsChecked writes the new value back to a bound view-model
        /// property.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(ContentRadioButton), false, BindingMode.TwoWay, propertyChanged: OnIsCheckedChanged);
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(ContentRadioButton), Color.Default);
        public static readonly BindableProperty BorderImageSourceProperty =
            BindableProperty.Create(nameof(BorderImageSource), typeof(ImageSource), typeof(ContentRadioButton), propertyChanged: OnImageChanged);
        public static readonly BindableProperty CheckmarkImageSourceProperty =
            BindableProperty.Create(nameof(CheckmarkImageSource), typeof(ImageSource), typeof(ContentRadioButton), propertyChanged: OnImageChanged);

        private readonly StackLayout leftLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center };
        private readonly Image checkImage = new Image { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
        /// <summary>
        /// Holds the BackgroundColor from just before the button was last checked, and is read only
        /// when it unchecks.
        /// </summary>
        private Color uncheckedBackgroundColor;

        public ContentRadioButton()
        {
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { leftLayout, checkImage } };
            // The command ignores the current state and only inverts it, with no check of
            // CanExecute.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked) });
        }

        /// <summary>
        /// Returns the live Children list of the left stack. Because of the ContentProperty
        /// attribute, child views written in XAML land here, to the left of the check image.
        /// </summary>
        public IList<View> LeftContent => leftLayout.Children;

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }

        public ImageSource BorderImageSource
        {
            get { return (ImageSource)GetValue(BorderImageSourceProperty); }
            set { SetValue(BorderImageSourceProperty, value); }
        }

        public ImageSource CheckmarkImageSource
        {
            get { return (ImageSource)GetValue(CheckmarkImageSourceProperty); }
            set { SetValue(CheckmarkImageSourceProperty, value); }
        }

        private static void OnIsCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (ContentRadioButton)bindable;
            if ((bool)newValue)
            {
                // The colour is saved before it is overwritten. Any BackgroundColor set while the
                // button is checked is lost when it unchecks, because the else branch puts back
                // the saved colour.
                button.uncheckedBackgroundColor = button.BackgroundColor;
                button.BackgroundColor = button.SelectedBackgroundColor;
            }
            else
            {
                button.BackgroundColor = button.uncheckedBackgroundColor;
            }
            // Passes nulls because OnImageChanged reads only the current property values, not its
            // arguments.
            OnImageChanged(bindable, null, null);
        }

        private static void OnImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (ContentRadioButton)bindable;
            // Both image properties share this callback, as does IsChecked. Changing either
            // source, or the checked state, reselects the image from the current state. For
            // example, setting CheckmarkImageSource while the button is unchecked leaves the
            // border image in place.
            button.checkImage.Source = button.IsChecked ? button.CheckmarkImageSource : button.BorderImageSource;
        }
    }
}
