/*
 * Builds, in code, the recipient-choosing part of the new-cargo page: a template holding a
 * bindable list of recipient rows followed by a button bound to CreateNewRecipientCommand.
 * CreateRecipientItem produces each row, which shows a radio button whose checked state follows
 * the item's IsSelected, plus labels for the name and short info. Tapping a row runs
 * RecipientCheckCommand from ParentPage's binding context, with the tapped item as the parameter.
 * Selection therefore changes through that command and the IsSelected binding, not through the
 * radio button itself.
 */
using Xamarin.Forms;

using beltenix.Controls;
using beltenix.ViewModels;

namespace beltenix.Views
{
    public partial class NewCargoView : BaseContentPage
    {
        private DataTemplate CreateRecipientsTemplate()
        {
            // The factory lambda runs each time the template is instantiated, so each use gets its
            // own layouts and bindings. Its binding context must expose Recipients and
            // CreateNewRecipientCommand for the list and button to work.
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };

                var recipientsList = new StackLayout
                {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                recipientsList.SetBinding(BindableLayout.ItemsSourceProperty, "Recipients");
                // Passing the method as the row factory makes every recipient in Recipients get a
                // freshly built row, whose binding context is that recipient item.
                BindableLayout.SetItemTemplate(recipientsList, new DataTemplate(CreateRecipientItem));
                container.Children.Add(recipientsList);

                var createRecipientButton = new Button
                {
                    BackgroundColor = Color.FromHex("#e9e9e9"),
                    Text = "Создать нового получателя",
                    TextColor = Color.White,
                    FontSize = 16,
                    FontFamily = Fonts.FontRobotoRegular,
                    HeightRequest = 60,
                    CornerRadius = 0
                };
                createRecipientButton.SetBinding(Button.CommandProperty, "CreateNewRecipientCommand");
                container.Children.Add(createRecipientButton);

                return container;
            });
        }

        private object CreateRecipientItem()
        {
            var itemLayout = new ClickableStackLayout();
            itemLayout.SetValue(ClickableStackLayout.AnimateProperty, false);
            // A row's context is the recipient item, which does not hold the command, so this
            // binding reaches up to ParentPage's binding context instead. The "." parameter below
            // hands the item itself to the command.
            itemLayout.SetBinding(ClickableStackLayout.CommandProperty,
                new Binding("BindingContext.RecipientCheckCommand", source: ParentPage));
            itemLayout.SetBinding(ClickableStackLayout.CommandParameterProperty, ".");
            itemLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            itemLayout.Spacing = 0;

            var separator = new BoxView
            {
                BackgroundColor = Color.FromHex("#e9e9e9"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill
            };
            itemLayout.Children.Add(separator);

            // The radio button is disabled and input-transparent so taps fall through to the
            // clickable row. Its checked look changes only when the bound IsSelected value
            // changes.
            var radioButton = new ContentRadioButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(18),
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                SelectedBackgroundColor = Color.FromHex("#f8f8f8"),
                BorderImageSource = "ic_empty_checkbox",
                CheckmarkImageSource = "ic_checked",
                IsEnabled = false,
                InputTransparent = true
            };
            radioButton.SetBinding(ContentRadioButton.IsCheckedProperty, "IsSelected");

            var content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 4
            };

            var nameLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 16,
                Opacity = 0.87
            };
            nameLabel.SetBinding(Label.TextProperty, "Data.Name");
            content.Children.Add(nameLabel);

            var infoLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 14,
                Opacity = 0.54
            };
            infoLabel.SetBinding(Label.TextProperty, "Data.RecipientShortInfo");
            content.Children.Add(infoLabel);

            // Putting the labels inside the radio button's LeftContent lets the text share the
            // button's padded area and selected background.
            radioButton.LeftContent.Add(content);
            itemLayout.Children.Add(radioButton);

            return itemLayout;
        }
    }
}
