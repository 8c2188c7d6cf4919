/*
 * Builds in code the page's recipient list: a vertical stack bound to the Recipients collection,
 * with one tappable row per item. Each row holds a separator, a disabled radio button whose
 * checked state follows the item's IsSelected, and two labels for the item's Data name and short
 * info. Tapping a row runs RecipientCheckCommand from the page's binding context with the item's
 * Data as parameter, and also calls the page's RecipientTapped handler.
 */
using beltenix.Controls;
using beltenix.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
	public partial class DetailsPage : BaseContentPage
	{
		private View CreateRecipientsView()
		{
			var recipientsLayout = new StackLayout
			{
				Spacing = 0,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			recipientsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Recipients");
			// The template calls CreateRecipientItemView once per item, so every row gets fresh
			// controls whose binding context is that item.
			BindableLayout.SetItemTemplate(recipientsLayout, new DataTemplate(CreateRecipientItemView));
			return recipientsLayout;
		}

		private View CreateRecipientItemView()
		{
			var itemLayout = new ClickableStackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0
			};
			itemLayout.SetValue(ClickableStackLayout.AnimateProperty, false);
			// The source is the page itself because the row's context is the list item; the path
			// reaches through the page's BindingContext to the command.
			itemLayout.SetBinding(ClickableStackLayout.CommandProperty, new Binding("BindingContext.RecipientCheckCommand", source: this));
			itemLayout.SetBinding(ClickableStackLayout.CommandParameterProperty, "Data");
			itemLayout.ItemTapped += RecipientTapped;

			var separator = new BoxView
			{
				BackgroundColor = Color.FromHex("#E9E9E9"),
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.Fill
			};
			// Added first, so it sits above each row's content, including the first row's.
			itemLayout.Children.Add(separator);

			// Disabled and input-transparent so taps fall through to the row, which owns the
			// command; the checked state changes only through the IsSelected binding.
			var radioButton = new ContentRadioButton
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Color.Transparent,
				IsEnabled = false,
				InputTransparent = true
			};
			radioButton.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(18));
			radioButton.SetValue(ContentRadioButton.SelectedBackgroundColorProperty, Color.FromHex("#F8F8F8"));
			radioButton.SetValue(ContentRadioButton.BorderImageSourceProperty, "ic_empty_checkbox");
			radioButton.SetValue(ContentRadioButton.CheckmarkImageSourceProperty, "ic_checked");
			radioButton.SetBinding(ContentRadioButton.IsCheckedProperty, "IsSelected");

			var textLayout = new StackLayout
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
			textLayout.Children.Add(nameLabel);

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
			textLayout.Children.Add(infoLabel);

			// The text stack goes into the button's LeftContent, so it is laid out inside the
			// button and its padding rather than as a sibling in the row.
			radioButton.LeftContent.Add(textLayout);
			itemLayout.Children.Add(radioButton);
			return itemLayout;
		}
	}
}
