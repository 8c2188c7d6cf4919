/*
 * Stacks a title label, an ExtendedEntry and a red error label. Each is bound, with this view as
 * the source, to TitledEntry's own properties, so callers set values on the outer view and the
 * inner controls follow. Text is the only two-way binding: typing in the inner entry flows back
 * into Text and on to whatever Text is bound to. The Placeholder feeds both the entry's
 * placeholder and the title. The Text callback shows the title while Text is non-empty, which is
 * how the placeholder appears to move up.
 */
using System;
using Xamarin.Forms;

namespace beltenix.Controls
{
    /// <summary>
    /// An entry whose placeholder moves into a title above it once text is typed, with an error
    /// line below it shown through ErrorLabelVisibility.
    /// </summary>
    public class TitledEntry : ContentView
    {
        /// <summary>
        /// Two-way by default, so a XAML binding with no Mode both reads and writes. Null and empty
        /// text hide the title: typing "a" shows it, and deleting that "a" hides it again.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TitledEntry), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((TitledEntry)bindable).titleLabel.IsVisible = !string.IsNullOrEmpty((string)newValue));
        /// <summary>
        /// The Create helper registers a property with the default one-way mode and no change
        /// callback. Text and IsPhoneEntry call BindableProperty.Create directly because they need
        /// a mode or a callback.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = Create(nameof(Placeholder), typeof(string), null);
        public static readonly BindableProperty PlaceholderColorProperty = Create(nameof(PlaceholderColor), typeof(Color), Color.Default);
        public static readonly BindableProperty PlaceholderAlignmentProperty = Create(nameof(PlaceholderAlignment), typeof(TextAlignment), TextAlignment.Start);
        public static readonly BindableProperty TextColorProperty = Create(nameof(TextColor), typeof(Color), Color.Default);
        /// <summary>
        /// Typed text defaults to size 17, and the title defaults to 12.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = Create(nameof(FontSize), typeof(double), 17.0);
        public static readonly BindableProperty TitleColorProperty = Create(nameof(TitleColor), typeof(Color), Color.Default);
        public static readonly BindableProperty TitleFontSizeProperty = Create(nameof(TitleFontSize), typeof(double), 12.0);
        public static readonly BindableProperty KeyboardTypeProperty = Create(nameof(KeyboardType), typeof(Keyboard), Keyboard.Default);
        public static readonly BindableProperty IsPasswordProperty = Create(nameof(IsPassword), typeof(bool), false);
        public static readonly BindableProperty HasBorderProperty = Create(nameof(HasBorder), typeof(bool), false);
        // A phone is typed as 380 and nine digits.
        public static readonly BindableProperty IsPhoneEntryProperty = BindableProperty.Create(nameof(IsPhoneEntry), typeof(bool), typeof(TitledEntry), false,
            propertyChanged: (bindable, oldValue, newValue) => ((TitledEntry)bindable).entry.MaxLength = (bool)newValue ? 12 : int.MaxValue);
        public static readonly BindableProperty ErrorLabelTextProperty = Create(nameof(ErrorLabelText), typeof(string), null);
        /// <summary>
        /// False by default, so setting ErrorLabelText alone shows nothing. The caller must also
        /// set this to true.
        /// </summary>
        public static readonly BindableProperty ErrorLabelVisibilityProperty = Create(nameof(ErrorLabelVisibility), typeof(bool), false);

        /// <summary>
        /// Starts hidden, matching the initial null Text, because the Text callback runs only on a
        /// change.
        /// </summary>
        private readonly Label titleLabel = new Label { IsVisible = false };
        /// <summary>
        /// An ExtendedEntry is used so that HasBorder can be passed through to it. Its border and
        /// highlight colours are not bound and keep their defaults.
        /// </summary>
        private readonly ExtendedEntry entry = new ExtendedEntry();
        /// <summary>
        /// The colour and size are fixed here and cannot be set from outside.
        /// </summary>
        private readonly Label errorLabel = new Label { TextColor = Color.Red, FontSize = 12 };

        public TitledEntry()
        {
            Bind(titleLabel, Label.TextProperty, nameof(Placeholder));
            Bind(titleLabel, Label.TextColorProperty, nameof(TitleColor));
            Bind(titleLabel, Label.FontSizeProperty, nameof(TitleFontSize));
            // Writes go both ways, so when SpacelessBehavior rewrites Text, the cleaned value also
            // flows back into the inner entry.
            Bind(entry, Entry.TextProperty, nameof(Text), BindingMode.TwoWay);
            Bind(entry, Entry.PlaceholderProperty, nameof(Placeholder));
            Bind(entry, Entry.PlaceholderColorProperty, nameof(PlaceholderColor));
            // The entry's HorizontalTextAlignment aligns the typed text as well as the
            // placeholder, despite the property's name.
            Bind(entry, Entry.HorizontalTextAlignmentProperty, nameof(PlaceholderAlignment));
            Bind(entry, Entry.TextColorProperty, nameof(TextColor));
            Bind(entry, Entry.FontSizeProperty, nameof(FontSize));
            Bind(entry, InputView.KeyboardProperty, nameof(KeyboardType));
            Bind(entry, Entry.IsPasswordProperty, nameof(IsPassword));
            Bind(entry, ExtendedEntry.HasBorderProperty, nameof(HasBorder));
            Bind(errorLabel, Label.TextProperty, nameof(ErrorLabelText));
            Bind(errorLabel, IsVisibleProperty, nameof(ErrorLabelVisibility));

            // Spacing 0, in the order title, entry, error. A hidden title takes no room, so the
            // entry moves down when the first character makes the title appear.
            Content = new StackLayout { Spacing = 0, Children = { titleLabel, entry, errorLabel } };
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }

        public TextAlignment PlaceholderAlignment
        {
            get { return (TextAlignment)GetValue(PlaceholderAlignmentProperty); }
            set { SetValue(PlaceholderAlignmentProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public Color TitleColor
        {
            get { return (Color)GetValue(TitleColorProperty); }
            set { SetValue(TitleColorProperty, value); }
        }

        public double TitleFontSize
        {
            get { return (double)GetValue(TitleFontSizeProperty); }
            set { SetValue(TitleFontSizeProperty, value); }
        }

        public Keyboard KeyboardType
        {
            get { return (Keyboard)GetValue(KeyboardTypeProperty); }
            set { SetValue(KeyboardTypeProperty, value); }
        }

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }

        public bool IsPhoneEntry
        {
            get { return (bool)GetValue(IsPhoneEntryProperty); }
            set { SetValue(IsPhoneEntryProperty, value); }
        }

        public string ErrorLabelText
        {
            get { return (string)GetValue(ErrorLabelTextProperty); }
            set { SetValue(ErrorLabelTextProperty, value); }
        }

        public bool ErrorLabelVisibility
        {
            get { return (bool)GetValue(ErrorLabelVisibilityProperty); }
            set { SetValue(ErrorLabelVisibilityProperty, value); }
        }

        public void Clear()
        {
            // An empty string rather than null. It still hides the title, and the two-way binding
            // clears the inner entry too.
            Text = string.Empty;
        }

        private static BindableProperty Create(string name, Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(TitledEntry), defaultValue);
        }

        private void Bind(BindableObject target, BindableProperty property, string path, BindingMode mode = BindingMode.OneWay)
        {
            // The source is this view, so these internal bindings ignore the BindingContext that
            // the TitledEntry inherits from its page.
            target.SetBinding(property, new Binding(path, mode, source: this));
        }
    }
}
