/*
 * Builds, in code, the data templates for product categories and for grouped product lists on the
 * details page. Both kinds of row come from one row builder and differ only in which page command
 * they bind. The products template gives each group a vertical layout whose rows come from that
 * group's Products collection. Each row binds its command parameter and label to the item's Data
 * and its check mark to IsSelected.
 */
using beltenix.Behaviors;
using beltenix.Controls;
using beltenix.Extensions;
using beltenix.Services;
using beltenix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    public partial class DetailsPage:BaseContentPage
    {
        private DataTemplate CreateProductCategoryItemTemplate()
        {
            // The path starts with BindingContext because the row builder binds to the page
            // itself, not to the row's item.
            return new DataTemplate(() => CreateSelectableItem("BindingContext.ProductCategorySelectedCommand"));
        }

        private DataTemplate CreateProductsTemplate()
        {
            return new DataTemplate(() =>
            {
                var productsLayout = new StackLayout
                {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Products is resolved against each group item, so every group lists only its own
                // products.
                productsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Products");
                productsLayout.SetValue(BindableLayout.ItemTemplateProperty,
                    new DataTemplate(() => CreateSelectableItem("BindingContext.ProductSelectedCommand")));
                return productsLayout;
            });
        }

        private View CreateSelectableItem(string commandPath)
        {
            var item = new ClickableStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            item.SetValue(ClickableStackLayout.AnimateProperty, false);
            // With the page as source, the command is looked up on the page's binding context,
            // while the tapped item's Data is sent as the parameter.
            item.SetBinding(ClickableStackLayout.CommandProperty, new Binding(commandPath, source: this));
            item.SetBinding(ClickableStackLayout.CommandParameterProperty, "Data");

            // A one-unit line is added first, so it draws above each row's content.
            var separator = new BoxView
            {
                BackgroundColor = Color.FromHex("#E9E9E9"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill
            };
            item.Children.Add(separator);

            // Disabled, so the button cannot change itself; its checked state changes only through
            // the IsSelected binding.
            var radioButton = new ContentRadioButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(18),
                BackgroundColor = Color.Transparent,
                IsEnabled = false
            };
            radioButton.SetValue(ContentRadioButton.SelectedBackgroundColorProperty, Color.FromHex("#F8F8F8"));
            radioButton.SetValue(ContentRadioButton.BorderImageSourceProperty, "ic_empty_checkbox");
            radioButton.SetValue(ContentRadioButton.CheckmarkImageSourceProperty, "ic_checked");
            radioButton.SetBinding(ContentRadioButton.IsCheckedProperty, "IsSelected");

            var content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15
            };

            var nameLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 16,
                Opacity = 0.87
            };
            nameLabel.SetBinding(Label.TextProperty, "Data.Name");

            content.Children.Add(nameLabel);
            radioButton.LeftContent.Add(content);
            item.Children.Add(radioButton);

            return item;
        }
    }
}
