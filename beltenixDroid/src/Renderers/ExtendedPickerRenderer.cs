/*
 * Renders the custom ExtendedPicker on Android. When the picker has no border, the native
 * control's background is made transparent, and the element's font size is applied to the native
 * text.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using beltenix.Controls;
using beltenix.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedPicker), typeof(ExtendedPickerRenderer))]
namespace beltenix.Droid.Renderers
{
    public class ExtendedPickerRenderer : PickerRenderer
    {
        public ExtendedPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                return;

            // The cast assumes the element is an ExtendedPicker, the type this renderer is
            // exported for.
            var view = (ExtendedPicker)Element;
            var gd = new GradientDrawable();

            if (!view.HasBorder)
            {
                gd.SetStroke(0, Android.Graphics.Color.Transparent);
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }

            // FontSize is a double in Xamarin.Forms and is narrowed to float for the Android text
            // size.
            Control.TextSize = (float)view.FontSize;
        }
    }
}
