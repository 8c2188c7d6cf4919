/*
 * Builds the page's expandable sections in code. Each section template yields a vertical list
 * bound to ProductCategories, Products or DeliveryOptions, and each row is a clickable layout
 * holding a separator and a disabled radio button whose check follows the item's IsSelected. A tap
 * runs a command on ParentPage's binding context with the item's Data as the parameter. Product
 * and delivery rows reuse the category row and only swap the command, and delivery rows also get
 * an icon. A status handler collapses the other sections when one expands and turns the section's
 * arrow image.
 */
using System.Linq;
using Expandable;
using beltenix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
	public partial class NewCargoView : BaseContentPage {

        /// <summary>
        /// The arrow is the first Image child of the sender's PrimaryView, and only when that view
        /// is a StackLayout; otherwise it is null and the section still toggles, just without the
        /// animation.
        /// </summary>
        private async void OnExpandableViewStatusChanged(object sender, StatusChangedEventArgs e) {
            var rotation = -1;
            var arrow = ((sender as ExpandableView)?.PrimaryView as StackLayout)?.Children
                .FirstOrDefault(x => x.GetType() == typeof(Image));

            switch (e.Status) {
                case ExpandStatus.Expanding:
                    rotation = 180;
                    // Every other entry in expandableViews that is still expanded is closed, and
                    // the sender is skipped so it keeps expanding.
                    foreach (var view in expandableViews) {
                        if (view.IsExpanded && view != sender) {
                            view.IsExpanded = false;
                        }
                    }
                    break;
                case ExpandStatus.Collapsing:
                    rotation = 0;
                    break;
                // Any other status returns here, before the rotation, so the -1 start value never
                // reaches RotateTo.
                default:
                    return;
            }

            if (arrow != null) {
                // RotateTo takes an absolute angle, 180 when expanding and 0 when collapsing, so
                // repeated events with the same status leave the arrow where it is rather than
                // adding turns.
                await arrow.RotateTo(rotation, 250, Easing.Linear);
            }
        }

        private DataTemplate CreateProductCategoriesTemplate() {
            return new DataTemplate(() => {
                var categoryList = new StackLayout {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The path resolves against the section's binding context, so the section object
                // must expose ProductCategories.
                categoryList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ProductCategories"));
                BindableLayout.SetItemTemplate(categoryList, new DataTemplate(CreateProductCategoryItem));
                return categoryList;
            });
        }

        private object CreateProductCategoryItem() {
            var item = new ClickableStackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            item.SetValue(ClickableStackLayout.AnimateProperty, false);
            // The source is ParentPage, so the path reads the page's binding context rather than
            // the row's item. The parameter below still binds to the row's own item.
            item.SetBinding(ClickableStackLayout.CommandProperty,
                new Binding("BindingContext.ProductCategorySelectedCommand", source: ParentPage));
            item.SetBinding(ClickableStackLayout.CommandParameterProperty, new Binding("Data"));

            var separator = new BoxView {
                BackgroundColor = Color.FromHex("#E9E9E9"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill
            };
            item.Children.Add(separator);

            var radioButton = new ContentRadioButton {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(18),
                BackgroundColor = Color.Transparent,
                IsEnabled = false
            };
            // The button is disabled, so its check comes only from the bound IsSelected value.
            radioButton.SetValue(ContentRadioButton.SelectedBackgroundColorProperty, Color.FromHex("#F8F8F8"));
            radioButton.SetValue(ContentRadioButton.BorderImageSourceProperty, "ic_empty_checkbox");
            radioButton.SetValue(ContentRadioButton.CheckmarkImageSourceProperty, "ic_checked");
            radioButton.SetBinding(ContentRadioButton.IsCheckedProperty, new Binding("IsSelected"));

            var content = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15
            };

            var nameLabel = new Label {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 16,
                Opacity = 0.87
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Data.Name"));

            content.Children.Add(nameLabel);
            radioButton.LeftContent.Add(content);
            item.Children.Add(radioButton);
            return item;
        }

        private DataTemplate CreateProductsTemplate() {
            return new DataTemplate(() => {
                var productList = new StackLayout {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                productList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Products"));
                // Products and delivery options reuse the category row through
                // CreateSelectableItem, so all three lists share one layout.
                BindableLayout.SetItemTemplate(productList, CreateProductItemTemplate());
                return productList;
            });
        }

        private DataTemplate CreateProductItemTemplate() {
            return new DataTemplate(() => CreateSelectableItem("BindingContext.ProductSelectedCommand"));
        }

        private DataTemplate CreateDeliveryTypesTemplate() {
            return new DataTemplate(() => {
                var deliveryTypeList = new StackLayout {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                deliveryTypeList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("DeliveryOptions"));
                BindableLayout.SetItemTemplate(deliveryTypeList, new DataTemplate(() => {
                    var item = CreateSelectableItem("BindingContext.DeliveryTypeSelectedCommand");
                    var icon = new Image {
                        Aspect = Aspect.AspectFit,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center
                    };
                    // The icon goes in at index 0 of the horizontal content, before the name
                    // label. The cast chain below depends on CreateProductCategoryItem adding the
                    // separator first, the radio button second, and the content as its first
                    // LeftContent, so reordering there breaks delivery rows.
                    icon.SetBinding(Image.SourceProperty, new Binding("IconName"));
                    ((StackLayout)((ContentRadioButton)item.Children[1]).LeftContent[0]).Children.Insert(0, icon);
                    return item;
                }));
                return deliveryTypeList;
            });
        }

        // A category row with the page command at commandPath in place of the category one.
        private ClickableStackLayout CreateSelectableItem(string commandPath) {
            var item = (ClickableStackLayout)CreateProductCategoryItem();
            // Binding CommandProperty again replaces the category command set in
            // CreateProductCategoryItem. The Data parameter binding is kept.
            item.SetBinding(ClickableStackLayout.CommandProperty, new Binding(commandPath, source: ParentPage));
            return item;
        }
	}
}
