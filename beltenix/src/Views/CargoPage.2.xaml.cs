#pragma warning disable CA1416

using SlideOverKit;

namespace beltenix.Views
{
    public partial class CargoPage : MenuContainerPage
    {
    }
}
