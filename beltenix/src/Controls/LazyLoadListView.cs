/*
 * Asks for more items as scrolling nears the end of the list: each item that appears is looked up
 * in ItemsSource, and when its position equals the item count minus half of ItemsPerLoad,
 * LoadMoreCommand runs with a null parameter.
 */
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace beltenix.Controls
{
    public class LazyLoadListView : ExtendedListView
    {
        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create(propertyName: nameof(LoadMoreCommand),
                                                                                returnType: typeof(ICommand), declaringType:
                                                                                typeof(LazyLoadListView), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Sets both the least item count that allows loading more and, halved, how far before the
        /// end loading starts.
        /// </summary>
        public static readonly BindableProperty ItemsPerLoadProperty = BindableProperty.Create(propertyName: nameof(ItemsPerLoad),
            returnType: typeof(int), declaringType:
            typeof(LazyLoadListView), defaultValue: 10, defaultBindingMode: BindingMode.OneWay);

        public LazyLoadListView()
        {
            ItemAppearing += OnItemAppearing;
        }

        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        public int ItemsPerLoad
        {
            get { return (int)GetValue(ItemsPerLoadProperty); }
            set { SetValue(ItemsPerLoadProperty, value); }
        }


        private static void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            ((LazyLoadListView)sender).ExecuteLazyLoad(sender, e);
        }

        private void ExecuteLazyLoad(object sender, ItemVisibilityEventArgs e)
        {
            var lazyLoadListView = sender as LazyLoadListView;
            var totalItems = lazyLoadListView.ItemsSource.Cast<object>().Count();
            // A list holding fewer than ItemsPerLoad items is taken as fully loaded, so nothing
            // more is requested.
            if (lazyLoadListView.ItemsSource == null || totalItems < ItemsPerLoad)
                return;

            // IndexOf matches by Equals and returns the first match.
            var currentIndex = lazyLoadListView.ItemsSource.Cast<object>().ToList().IndexOf(e.Item);
            // For example, 30 items with ItemsPerLoad 10 give index 25; integer division makes
            // ItemsPerLoad 7 subtract 3.
            var indexCountToLoadMore = totalItems - (ItemsPerLoad / 2);

            // Exact equality fires only for that one item.
            if (currentIndex == indexCountToLoadMore)
            {
                lazyLoadListView.LoadMoreCommand?.Execute(null);
            }
        }
    }
}
