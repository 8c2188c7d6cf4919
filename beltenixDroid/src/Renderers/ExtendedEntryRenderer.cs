/*
 * Renders the custom ExtendedEntry control on Android and restyles the native text field when an
 * element is attached. Entries with a border get a tinted background that switches to the
 * highlight colour on focus and back to the border colour on unfocus, plus vertical padding. Other
 * entries get a transparent background and no padding. Every entry also opens the keyboard on
 * focus and shows its placeholder as the hint.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using beltenix.Controls;
using beltenix.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedEntry), typeof(ExtendedEntryRenderer))]
namespace beltenix.Droid.Renderers
{
    public class ExtendedEntryRenderer : EntryRenderer
    {
        public ExtendedEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // There is nothing to style while the native control is missing or the element is
            // being detached.
            if (Control == null || e.NewElement == null)
                return;

            // The cast assumes the element is an ExtendedEntry, the type this renderer is exported
            // for.
            var view = (ExtendedEntry)Element;

            e.NewElement.Focused += (sender, fea) =>
            {
                Context.ShowKeyboard(Control);
            };

            if (view.HasBorder)
            {
                SetBorderColor(view.BorderColor);

                e.NewElement.Focused += (sender, fea) =>
                {
                    SetBorderColor(view.HighlightColor);
                };

                e.NewElement.Unfocused += (sender, ufea) =>
                {
                    SetBorderColor(view.BorderColor);
                };

                Control.SetPadding(0, 30, 0, 30);
            }
            else
            {
                Control.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());
                Control.SetPadding(0, 0, 0, 0);
            }

            Control.Hint = view.Placeholder;
            Control.TextAlignment = Android.Views.TextAlignment.Gravity;
            Control.Gravity = GravityFlags.CenterVertical | GravityFlags.Left;

            Control?.SetIncludeFontPadding(false);
        }

        private void SetBorderColor(Xamarin.Forms.Color color)
        {
            // Lollipop and later tint the background through a colour state list. Older versions
            // apply a colour filter to the background drawable instead.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Control.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(color.ToAndroid());
                return;
            }

            Control.Background.SetColorFilter(color.ToAndroid(), PorterDuff.Mode.SrcAtop);
        }
    }
}
