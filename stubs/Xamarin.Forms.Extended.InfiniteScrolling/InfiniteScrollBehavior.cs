// Stands in for Xamarin.Forms.Extended.InfiniteScrolling: a list behavior with the IsLoadingMore that CargoPage
// binds; it loads nothing itself (the cargo list loads more through LazyLoadListView's LoadMoreCommand).
namespace Xamarin.Forms.Extended
{
    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty IsLoadingMoreProperty =
            BindableProperty.Create(nameof(IsLoadingMore), typeof(bool), typeof(InfiniteScrollBehavior), false, BindingMode.OneWayToSource);

        public bool IsLoadingMore => (bool)GetValue(IsLoadingMoreProperty);
    }
}
