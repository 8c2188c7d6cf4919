/*
 * Places a StackLayout inside a ScrollView and passes ItemsSource and ItemTemplate to it through
 * BindableLayout. The layout then builds one templated child per item, and it rebuilds them when
 * the source or template changes. Every item gets a view at once, with no recycling. The scroll
 * Orientation, horizontal by default, is copied onto the stack by OnPropertyChanged.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace beltenix.Controls
{
    /// <summary>
    /// A scrolling row (or column, by Orientation) with one view per item of ItemsSource, made
    /// from ItemTemplate with the item as its BindingContext.
    /// </summary>
    public class HorizontalListView : ScrollView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(HorizontalListView));
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(HorizontalListView));

        /// <summary>
        /// Starts horizontal to match the Orientation that the constructor sets.
        /// </summary>
        private readonly StackLayout itemsLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

        public HorizontalListView()
        {
            Orientation = ScrollOrientation.Horizontal;
            // The source is this view, so later changes to ItemsSource reach the layout. If the
            // source is an observable collection, BindableLayout adds and removes children as its
            // items change.
            itemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));
            itemsLayout.SetBinding(BindableLayout.ItemTemplateProperty, new Binding(nameof(ItemTemplate), source: this));
            Content = itemsLayout;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Vertical gives a vertical stack, and every other orientation, Both or Neither
            // included, gives a horizontal one.
            if (propertyName == OrientationProperty.PropertyName)
                itemsLayout.Orientation = Orientation == ScrollOrientation.Vertical ? StackOrientation.Vertical : StackOrientation.Horizontal;
        }
    }
}
