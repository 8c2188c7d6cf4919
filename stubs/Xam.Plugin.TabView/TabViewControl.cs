// Stands in for Xam.Plugin.TabView: a header row of tab buttons over the selected tab's view.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Xam.Plugin.TabView
{
    [ContentProperty(nameof(Content))]
    public class TabItem : BindableObject
    {
        public string HeaderText { get; set; }

        public View Content { get; set; }
    }

    public class TabViewControl : ContentView
    {
        public static readonly BindableProperty SelectedTabIndexProperty =
            BindableProperty.Create(nameof(SelectedTabIndex), typeof(int), typeof(TabViewControl), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((TabViewControl)b).ShowSelected());

        public static readonly BindableProperty HeaderTabTextFontSizeProperty =
            BindableProperty.Create(nameof(HeaderTabTextFontSize), typeof(double), typeof(TabViewControl), 14d);

        public static readonly BindableProperty HeaderTabTextFontFamilyProperty =
            BindableProperty.Create(nameof(HeaderTabTextFontFamily), typeof(string), typeof(TabViewControl));

        public static readonly BindableProperty HeaderBackgroundColorProperty =
            BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(TabViewControl), Color.Default);

        private readonly StackLayout header = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        private readonly Grid body = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };

        public TabViewControl()
        {
            header.SetBinding(BackgroundColorProperty, new Binding(nameof(HeaderBackgroundColor), source: this));
            Content = new StackLayout { Spacing = 0, Children = { header, body } };
            ItemSource.CollectionChanged += (s, e) => Build();
        }

        public ObservableCollection<TabItem> ItemSource { get; } = new ObservableCollection<TabItem>();

        public int SelectedTabIndex
        {
            get => (int)GetValue(SelectedTabIndexProperty);
            set => SetValue(SelectedTabIndexProperty, value);
        }

        public double HeaderTabTextFontSize
        {
            get => (double)GetValue(HeaderTabTextFontSizeProperty);
            set => SetValue(HeaderTabTextFontSizeProperty, value);
        }

        public string HeaderTabTextFontFamily
        {
            get => (string)GetValue(HeaderTabTextFontFamilyProperty);
            set => SetValue(HeaderTabTextFontFamilyProperty, value);
        }

        public Color HeaderBackgroundColor
        {
            get => (Color)GetValue(HeaderBackgroundColorProperty);
            set => SetValue(HeaderBackgroundColorProperty, value);
        }

        private void Build()
        {
            header.Children.Clear();
            body.Children.Clear();
            for (var i = 0; i < ItemSource.Count; i++)
            {
                var index = i;
                var button = new Button
                {
                    Text = ItemSource[i].HeaderText,
                    TextColor = Color.White,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                button.SetBinding(Button.FontSizeProperty, new Binding(nameof(HeaderTabTextFontSize), source: this));
                button.SetBinding(Button.FontFamilyProperty, new Binding(nameof(HeaderTabTextFontFamily), source: this));
                // Tabs change only by tapping a header button or setting SelectedTabIndex; this
                // stub has no swipe between tabs.
                button.Clicked += (s, e) => SelectedTabIndex = index;
                header.Children.Add(button);
                body.Children.Add(ItemSource[i].Content);
            }
            ShowSelected();
        }

        private void ShowSelected()
        {
            for (var i = 0; i < body.Children.Count; i++)
            {
                body.Children[i].IsVisible = i == SelectedTabIndex;
                header.Children[i].Opacity = i == SelectedTabIndex ? 1 : 0.6;
            }
        }
    }
}
