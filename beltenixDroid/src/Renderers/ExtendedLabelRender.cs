/*
 * Applies ExtendedLabel's font size and its bold, underline and strike-through flags to the
 * Android TextView. UpdateUi sets them when an element arrives; later property changes each toggle
 * one paint flag.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Widget;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using beltenix.Controls;
using beltenix.Droid.Renderers;

[assembly: ExportRenderer(typeof(ExtendedLabel), typeof(ExtendedLabelRender))]
namespace beltenix.Droid.Renderers
{
    public class ExtendedLabelRender : LabelRenderer
    {
        public ExtendedLabelRender(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // The cast relies on this renderer being registered only for ExtendedLabel. A detached
            // renderer (no new element) has nothing to update.
            var label = (ExtendedLabel)Element;
            if (label != null)
                UpdateUi(label, Control);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var label = (ExtendedLabel)Element;
            // Each flag is set with a bitwise OR and cleared with AND NOT, leaving the other bits
            // alone. Example: with bold and underline set, turning IsBold off clears only the bold
            // bit and keeps the underline.
            if (e.PropertyName == ExtendedLabel.IsBoldProperty.PropertyName)
                Control.PaintFlags = label.IsBold
                    ? Control.PaintFlags | PaintFlags.FakeBoldText
                    : Control.PaintFlags & ~PaintFlags.FakeBoldText;

            if (e.PropertyName == ExtendedLabel.IsUnderlinedProperty.PropertyName)
                Control.PaintFlags = label.IsUnderlined
                    ? Control.PaintFlags | PaintFlags.UnderlineText
                    : Control.PaintFlags & ~PaintFlags.UnderlineText;

            if (e.PropertyName == ExtendedLabel.IsStrikeThroughProperty.PropertyName)
                Control.PaintFlags = label.IsStrikeThrough
                    ? Control.PaintFlags | PaintFlags.StrikeThruText
                    : Control.PaintFlags & ~PaintFlags.StrikeThruText;
        }

        /// <summary>
        /// Only adds flags whose value is true; a false value leaves the control's existing flags
        /// unchanged.
        /// </summary>
        private static void UpdateUi(ExtendedLabel view, TextView control)
        {
            // A font size of zero or less keeps the control's current text size.
            if (view.FontSize > 0)
                control.TextSize = (float)view.FontSize;

            if (view.IsBold)
                control.PaintFlags = control.PaintFlags | PaintFlags.FakeBoldText;

            if (view.IsUnderlined)
                control.PaintFlags = control.PaintFlags | PaintFlags.UnderlineText;

            if (view.IsStrikeThrough)
                control.PaintFlags = control.PaintFlags | PaintFlags.StrikeThruText;
        }
    }
}
