/*
 * Declares an attached bool that, when it changes, copies its value onto a Layout's own
 * IsClippedToBounds. The get and set methods read and write it through the element's bindable
 * store.
 */
using Xamarin.Forms;

namespace beltenix.Behaviors
{
    /// <summary>
    /// Attached IsClippedToBounds: clips a layout's children, such as a rounded frame, to its
    /// bounds.
    /// </summary>
    public static class CornerRadiusBehavior
    {
        /// <summary>
        /// The target must be a Layout, or the cast fails. Setting false on a fresh element raises
        /// no change, because false is the default, so the layout keeps its own setting.
        /// </summary>
        public static readonly BindableProperty IsClippedToBoundsProperty =
            BindableProperty.CreateAttached("IsClippedToBounds", typeof(bool), typeof(CornerRadiusBehavior), false,
                propertyChanged: (bindable, oldValue, newValue) => ((Layout)bindable).IsClippedToBounds = (bool)newValue);

        public static bool GetIsClippedToBounds(BindableObject view)
        {
            return (bool)view.GetValue(IsClippedToBoundsProperty);
        }

        public static void SetIsClippedToBounds(BindableObject view, bool value)
        {
            view.SetValue(IsClippedToBoundsProperty, value);
        }
    }
}
