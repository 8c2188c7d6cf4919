/*
 * Replaces the default Xamarin.Forms DatePicker renderer on Android so date pickers are drawn
 * without the native background, margins or padding.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using beltenix.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DatePicker), typeof(CustomDatePickerRenderer))]
namespace beltenix.Droid.Renderers
{
    public class CustomDatePickerRenderer : DatePickerRenderer
    {
        public CustomDatePickerRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            // Styling runs only when there was no previous element, so the native control is set
            // up once when the renderer first attaches.
            if (e.OldElement == null)
            {
                Control.Background = null;

                // The margin parameters are copied from the control's existing layout parameters
                // so its width and height are kept while the margins are zeroed; the renderer and
                // the control then share this object.
                ViewGroup.MarginLayoutParams marginLayoutParams = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                marginLayoutParams.SetMargins(0, 0, 0, 0);
                LayoutParameters = marginLayoutParams;

                Control.LayoutParameters = marginLayoutParams;
                Control.SetPadding(0, 0, 0, 0);

                SetPadding(0, 0, 0, 0);
            }
        }
    }
}
