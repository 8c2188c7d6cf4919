using Xamarin.Forms;

namespace beltenix.Effects
{
    /// <summary>
    /// Pads an element by the device's safe-area insets, the top and/or the bottom one. The
    /// platform effect is "beltenix.SafeAreaPaddingEffect"; where none is registered it does
    /// nothing.
    /// </summary>
    public class SafeAreaPaddingEffect : RoutingEffect
    {
        public SafeAreaPaddingEffect() : base("beltenix.SafeAreaPaddingEffect")
        {
        }

        public bool AddTopInset { get; set; }

        public bool AddBottomInset { get; set; }
    }
}
