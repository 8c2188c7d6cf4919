/*
 * Builds a cargo card in code: a white StackLayout stacks a two-column header, a state image and
 * its caption, a thin separator and a two-column footer. Every text, image source and flag
 * visibility is bound by property path to whatever BindingContext the card receives, so the card
 * shows nothing until such a context is assigned. The transport icon needs a converter looked up
 * by key in view or application resources while the constructor runs. The six flag icons share one
 * helper that fixes the image and binds only its visibility.
 */
using Xamarin.Forms;

namespace beltenix.Behaviours
{
	/// <summary>
	/// One cargo of the cargo list as a card: number, name and date, state image and name, then the
	/// transport and service icons beside the total and the weight.
	/// </summary>
	public class CargoOrderCell : ContentView
	{
		public CargoOrderCell ()
		{
			var header = new Grid
			{
				Margin = new Thickness(16, 9),
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// Two star columns split the header width equally: number and name take the left half,
			// the date the right half.
			header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var numberStack = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Start
			};
			Grid.SetColumn(numberStack, 0);

			var numberLabel = new Label
			{
				FontSize = 16,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = Color.FromHex("#F44336")
			};
			// The path is resolved against the BindingContext, so the label stays empty until a
			// context with SxNumber is set.
			numberLabel.SetBinding(Label.TextProperty, "SxNumber");
			numberStack.Children.Add(numberLabel);

			// One line with tail truncation, so a long name ends in an ellipsis instead of making
			// the card taller.
			var nameLabel = new Label
			{
				FontSize = 16,
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start,
				LineBreakMode = LineBreakMode.TailTruncation,
				MaxLines = 1,
				Opacity = 0.87,
				TextColor = Color.Black
			};
			nameLabel.SetBinding(Label.TextProperty, "SxName");
			numberStack.Children.Add(nameLabel);
			header.Children.Add(numberStack);

			var dateLabel = new Label
			{
				FontSize = 16,
				VerticalOptions = LayoutOptions.Start,
				VerticalTextAlignment = TextAlignment.Start,
				HorizontalTextAlignment = TextAlignment.End,
				LineBreakMode = LineBreakMode.TailTruncation,
				MaxLines = 1,
				Opacity = 0.87,
				TextColor = Color.Black
			};
			// Shows day, month and four-digit year separated by dots, with two digits each for day
			// and month.
			dateLabel.SetBinding(Label.TextProperty, "CreatedOn", stringFormat: "{0:dd.MM.yyyy}");
			Grid.SetColumn(dateLabel, 1);
			header.Children.Add(dateLabel);

			var stateImage = new Image
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Aspect = Aspect.AspectFill,
				Margin = new Thickness(9)
			};
			stateImage.SetBinding(Image.SourceProperty, "RequestStateIcon");

			var stateLabel = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				FontFamily = Fonts.FontRobotoRegular,
				FontSize = 14,
				Margin = new Thickness(0, 9, 0, 0)
			};
			// Follows CargoStateRequest and then its Name; while CargoStateRequest is null the
			// caption stays empty.
			stateLabel.SetBinding(Label.TextProperty, "CargoStateRequest.Name");

			var separator = new BoxView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(9),
				HeightRequest = 1,
				Color = Color.FromHex("#DFDFDF")
			};

			var footer = new Grid
			{
				Margin = new Thickness(16, 0, 16, 9),
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var iconStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 10,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(iconStack, 0);

			var transportImage = new Image
			{
				Aspect = Aspect.AspectFit,
				Opacity = 0.54
			};
			// The converter is fetched once, here; a converter added to resources later is not
			// seen, and if none is found the binding applies no conversion.
			transportImage.SetBinding(Image.SourceProperty, "SxTransportKindId", converter: FindConverter("GuidToTransportKindIconName"));
			iconStack.Children.Add(transportImage);

			// The order of these calls sets the left-to-right icon order; an icon whose flag is
			// false is not visible and takes no space in the row.
			iconStack.Children.Add(CreateFlagIcon("ic_sxcheck", "SxCheck"));
			iconStack.Children.Add(CreateFlagIcon("ic_sxauditcomplete", "SxAuditComplete"));
			iconStack.Children.Add(CreateFlagIcon("ic_dangerous", "SxDangerous"));
			iconStack.Children.Add(CreateFlagIcon("ic_hongkong", "SxHK"));
			iconStack.Children.Add(CreateFlagIcon("ic_backnds", "SxNDS"));
			iconStack.Children.Add(CreateFlagIcon("ic_stock", "SxStorage"));
			footer.Children.Add(iconStack);

			var totalStack = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Start
			};
			Grid.SetColumn(totalStack, 1);

			var totalLabel = new Label
			{
				FontSize = 18,
				VerticalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = Color.FromHex("#FF0000")
			};
			// For example, 1234.5 shows as "1234.50 $": two decimals, no grouping, and the current
			// culture's decimal separator.
			totalLabel.SetBinding(Label.TextProperty, "SxFactCalcTotal", stringFormat: "{0:0.00} $");
			totalStack.Children.Add(totalLabel);

			var weightLabel = new Label
			{
				FontSize = 16,
				FontFamily = Fonts.FontRobotoRegular,
				VerticalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Center
			};
			// For example, 7.5 shows as "7.50кг", with the unit attached directly after the
			// number.
			weightLabel.SetBinding(Label.TextProperty, "SxFactWeight", stringFormat: "{0:0.00}кг");
			totalStack.Children.Add(weightLabel);
			footer.Children.Add(totalStack);

			// Spacing 0 leaves vertical gaps to the children's own margins, and the bottom margin
			// of 12 separates one card from the next.
			var root = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White,
				Margin = new Thickness(0, 0, 0, 12),
				Padding = new Thickness(0),
				Spacing = 0
			};
			// The order in which children are added is the top-to-bottom order of the card.
			root.Children.Add(header);
			root.Children.Add(stateImage);
			root.Children.Add(stateLabel);
			root.Children.Add(separator);
			root.Children.Add(footer);

			Content = root;
		}

		/// <summary>
		/// The icon name becomes a fixed image source; only IsVisible is bound, so the property at
		/// path is expected to be a boolean flag.
		/// </summary>
		private static Image CreateFlagIcon (string icon, string path)
		{
			var image = new Image
			{
				Source = icon,
				Aspect = Aspect.AspectFit,
				Opacity = 0.54
			};
			image.SetBinding(VisualElement.IsVisibleProperty, path);
			return image;
		}

		/// <summary>
		/// Returns null when neither resource set has the key, and the caller then binds without
		/// conversion.
		/// </summary>
		private IValueConverter FindConverter (string key)
		{
			object value;
			// This view's resources are checked before application resources, so a converter under
			// the same key here overrides the application one. A resource that exists but is
			// not an IValueConverter yields null rather than falling through to the application
			// lookup.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value as IValueConverter;
			// Checking Application.Current first avoids a failure if the card is built while no
			// application instance exists.
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as IValueConverter;
			return null;
		}
	}
}
