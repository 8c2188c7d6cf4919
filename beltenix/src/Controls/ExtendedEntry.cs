/*
 * Adds three bindable properties with defaults: no border, a LightGray border colour and a White
 * highlight. The class itself draws nothing, so these values only store settings for the platform
 * renderer to read.
 */
using Xamarin.Forms;

namespace beltenix.Controls
{
    /// <summary>
    /// An entry whose platform renderer draws a border in BorderColor, or HighlightColor while
    /// focused, when HasBorder is set.
    /// </summary>
    public class ExtendedEntry : Entry
    {
        /// <summary>
        /// False by default, so BorderColor and HighlightColor have no visible effect until
        /// HasBorder is set to true.
        /// </summary>
        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.Create(nameof(HasBorder), typeof(bool), typeof(ExtendedEntry), false);
        /// <summary>
        /// TitledEntry passes its own HasBorder through to its inner ExtendedEntry, but not this
        /// colour or HighlightColor. An entry inside a TitledEntry therefore keeps LightGray and
        /// White.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ExtendedEntry), Color.LightGray);
        public static readonly BindableProperty HighlightColorProperty =
            BindableProperty.Create(nameof(HighlightColor), typeof(Color), typeof(ExtendedEntry), Color.White);

        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public Color HighlightColor
        {
            get { return (Color)GetValue(HighlightColorProperty); }
            set { SetValue(HighlightColorProperty, value); }
        }
    }
}
