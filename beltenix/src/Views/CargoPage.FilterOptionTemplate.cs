/*
 * Builds the row template for the cargo filter list: each item becomes a tappable row with its
 * label and a checkmark, followed by a thin divider line. Tapping a row hands the item to the page
 * view model's AddFilterCommand.
 */
using SlideOverKit;
using beltenix.Controls;
using beltenix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    public partial class CargoPage : MenuContainerPage
	{
		/// <summary>
		/// This property is expression-bodied, so every read returns a new DataTemplate, and its
		/// factory runs for each item the list creates.
		/// </summary>
		public DataTemplate FilterItemTemplate => new DataTemplate(() =>
		{
			var itemLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0
			};

			var row = new ClickableStackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(20, 0),
				HeightRequest = 55
			};
			// The row's own binding context is the item, so the command is reached through the
			// BindingContext of the element named ParentPage, while the "." binding passes the
			// whole item as the parameter.
			row.SetBinding(ClickableStackLayout.CommandProperty, new Binding("BindingContext.AddFilterCommand", source: this.FindByName<Element>("ParentPage")));
			row.SetBinding(ClickableStackLayout.CommandParameterProperty, new Binding("."));
			row.SetValue(ClickableStackLayout.AnimateProperty, false);

			var label = new Label
			{
				FontSize = 16,
				FontFamily = Fonts.FontRobotoRegular,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			label.SetBinding(Label.TextProperty, new Binding("Data.FilterLabel"));
			row.Children.Add(label);

			object converter;
			// The page's resources are checked first, with the application-wide dictionary as the
			// fallback.
			if (!Resources.TryGetValue("BoolToIntConverter", out converter))
			{
				converter = Application.Current.Resources["BoolToIntConverter"];
			}

			var checkmark = new Image
			{
				Source = "ic_checkmark",
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};
			// Opacity follows IsSelected through the converter found above.
			checkmark.SetBinding(VisualElement.OpacityProperty, new Binding("IsSelected", converter: (IValueConverter)converter));
			row.Children.Add(checkmark);

			itemLayout.Children.Add(row);

			itemLayout.Children.Add(new BoxView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				HeightRequest = 1,
				Color = Color.FromHex("#E9E9E9")
			});

			return itemLayout;
		});
	}
}
