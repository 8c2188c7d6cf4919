/*
 * Attached bindable properties let any Page carry a badge count and colour in its own property
 * store, read and written through the typed Get and Set extensions. A page never set reads back 0
 * and Color.Default, and the getters cast, so stored values must keep the declared types.
 */
using Xamarin.Forms;

namespace beltenix.Extensions
{
    /// <summary>
    /// The count and colour of the badge a tab page shows on the bottom bar.
    /// </summary>
    public static class BottomBarPageExtensions
    {
        /// <summary>
        /// Registered under the name BadgeCount, which XAML uses when setting it as an attached
        /// property.
        /// </summary>
        public static readonly BindableProperty BadgeCountProperty =
            BindableProperty.CreateAttached("BadgeCount", typeof(int), typeof(BottomBarPageExtensions), 0);

        public static readonly BindableProperty BadgeColorProperty =
            BindableProperty.CreateAttached("BadgeColor", typeof(Color), typeof(BottomBarPageExtensions), Color.Default);

        public static void SetBadgeCount(this Page page, int badgeCount)
        {
            page.SetValue(BadgeCountProperty, badgeCount);
        }

        public static int GetBadgeCount(this Page page)
        {
            return (int)page.GetValue(BadgeCountProperty);
        }

        public static void SetBadgeColor(this Page page, Color color)
        {
            page.SetValue(BadgeColorProperty, color);
        }

        public static Color GetBadgeColor(this Page page)
        {
            return (Color)page.GetValue(BadgeColorProperty);
        }
    }
}
