/*
 * Builds the item template for one active filter on CargoPage: a rounded grey pill showing the
 * filter's FilterLabel text beside a close icon. Tapping the icon runs RemoveFilterCommand from
 * ParentPage's BindingContext and passes it the filter item itself.
 */
using SlideOverKit;
using beltenix.Controls;
using beltenix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    public partial class CargoPage : MenuContainerPage
    {
        private DataTemplate CreateFilterItemTemplate()
        {
            // The factory runs for each item the template is applied to, so every filter gets its
            // own controls with that item as BindingContext.
            return new DataTemplate(() =>
            {
                var filterLabel = new Label
                {
                    Margin = new Thickness(16, 0),
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                filterLabel.SetBinding(Label.TextProperty, "FilterLabel");

                var removeFilterLayout = new ClickableStackLayout();
                // The path resolves against ParentPage, so the command comes from the page's
                // BindingContext rather than from the filter item.
                removeFilterLayout.SetBinding(ClickableStackLayout.CommandProperty,
                    new Binding("BindingContext.RemoveFilterCommand", source: ParentPage));
                // "." binds the whole filter item, which the command receives as its parameter.
                removeFilterLayout.SetBinding(ClickableStackLayout.CommandParameterProperty, ".");
                removeFilterLayout.Children.Add(new Image
                {
                    Source = "ic_closefilter",
                    Margin = new Thickness(0, 0, 16, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                });

                var contentLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                contentLayout.Children.Add(filterLabel);
                contentLayout.Children.Add(removeFilterLayout);

                // With zero padding, the label's 16-unit side margins and the icon's 16-unit right
                // margin supply the inner spacing.
                return new Frame
                {
                    CornerRadius = 20,
                    HeightRequest = 50,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.FromRgb(241, 241, 241),
                    HasShadow = false,
                    Padding = new Thickness(0),
                    Content = contentLayout
                };
            });
        }
    } 
}
