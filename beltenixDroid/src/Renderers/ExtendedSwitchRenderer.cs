/*
 * Replaces the renderer for every Xamarin.Forms Switch on Android. It tints the thumb red when
 * checked and grey when unchecked, both on attach and on each checked change.
 */
using Android.Graphics;
using Android.Widget;
using Android.Content;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using beltenix.Droid.Renderers;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Switch), typeof(ExtendedSwitchRenderer))]
namespace beltenix.Droid.Renderers
{
    public class ExtendedSwitchRenderer : SwitchRenderer
    {
        private Android.Graphics.Color greyColor = new Android.Graphics.Color(235, 235, 235);
        private Android.Graphics.Color redColor = new Android.Graphics.Color(244, 67, 54);

        public ExtendedSwitchRenderer(Context context) : base(context)
        {

        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes before the base class disposes the control.
            if (Control != null)
                Control.CheckedChange -= OnCheckedChange;
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Switch> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // Copies the native checked state into the element, from native to Forms, when an
                // element is attached.
                Element.IsToggled = Control.Checked;
                if (Control.Checked)
                {
                    // SrcAtop draws the color only over the thumb's opaque pixels, so its shape is
                    // kept.
                    Control.ThumbDrawable.SetColorFilter(redColor, PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    Control.ThumbDrawable.SetColorFilter(greyColor, PorterDuff.Mode.SrcAtop);
                }
                // The handler is added only when a control exists, once however often the element
                // changes. Dispose removes the same handler.
                Control.CheckedChange -= OnCheckedChange;
                Control.CheckedChange += OnCheckedChange;
            }
        }

        /// <summary>
        /// Reads Control.Checked rather than the event args and applies the same color choice as
        /// OnElementChanged.
        /// </summary>
        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (Control.Checked)
            {
                Control.ThumbDrawable.SetColorFilter(redColor, PorterDuff.Mode.SrcAtop);
            }
            else
            {
                Control.ThumbDrawable.SetColorFilter(greyColor, PorterDuff.Mode.SrcAtop);
            }
        }
    }
}
