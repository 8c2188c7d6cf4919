/*
 * Builds a data template for a page's list of services, in which each service appears twice: once
 * as a tappable checkbox row and once as a read-only icon-and-label line. The CanEditServices
 * property of the binding context decides which of the two stacks is visible. Both kinds of row
 * share CreateServiceContent for the icon and label. Every row binds by property name, so the
 * bound object must expose the matching command and boolean properties.
 */
namespace beltenix.Views
{
	using Acr.UserDialogs;
	using Expandable;
	using Plugin.Settings;
	using beltenix.Controls;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class DetailsPage : BaseContentPage
	{
		#region fields

		#endregion

		/// <summary>
		/// Each time the template is instantiated, the factory builds a new view tree, so no views
		/// are shared between items. Separators sit above the first toggle and between toggles.
		/// </summary>
		private DataTemplate CreateServicesTemplate()
		{
			return new DataTemplate(() =>
			{
				var editableServices = new StackLayout { Spacing = 0 };
				editableServices.SetBinding(VisualElement.IsVisibleProperty, "CanEditServices");
				editableServices.Children.Add(CreateServiceSeparator());
				// Only this toggle passes spaced as false, so its row gets no 15-unit spacing.
				editableServices.Children.Add(CreateServiceToggle("FullCheckCommand", "FullCheck", "ic_sxcheck", "Полная проверка", false));
				editableServices.Children.Add(CreateServiceSeparator());
				editableServices.Children.Add(CreateServiceToggle("AuditCompleteCheckCommand", "AuditComplete", "ic_sxauditcomplete", "Частичная проверка"));
				editableServices.Children.Add(CreateServiceSeparator());
				editableServices.Children.Add(CreateServiceToggle("DangerousCheckCommand", "Dangerous", "ic_dangerous", "Опасный груз"));
				editableServices.Children.Add(CreateServiceSeparator());
				editableServices.Children.Add(CreateServiceToggle("HongKongCheckCommand", "HongKong", "ic_hongkong", "Отгрузка из Hong Kong"));
				editableServices.Children.Add(CreateServiceSeparator());
				editableServices.Children.Add(CreateServiceToggle("BackNdsCheckCommand", "BackNds", "ic_backnds", "Возврат НДС"));
				editableServices.Children.Add(CreateServiceSeparator());

				// The storage toggle and the closing separator sit in their own nested stack, and
				// that separator gets a 20-unit bottom margin to leave space below the list.
				var storage = new StackLayout();
				storage.Children.Add(CreateServiceToggle("StorageCheckCommand", "IsStorage", "ic_stock", "Хранение"));
				var lastSeparator = CreateServiceSeparator();
				lastSeparator.Margin = new Thickness(0, 0, 0, 20);
				storage.Children.Add(lastSeparator);
				editableServices.Children.Add(storage);

				var readOnlyServices = new StackLayout();
				// The inverted binding means exactly one of the two stacks is visible for any
				// value of CanEditServices.
				readOnlyServices.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanEditServices", converter: GetBoolInversionConverter()));
				// Read-only rows have no separators, and each row is visible only while its
				// boolean is true, so only the selected services are listed.
				readOnlyServices.Children.Add(CreateServiceIndicator("FullCheck", "ic_sxcheck", "Полная проверка"));
				readOnlyServices.Children.Add(CreateServiceIndicator("AuditComplete", "ic_sxauditcomplete", "Частичная проверка"));
				readOnlyServices.Children.Add(CreateServiceIndicator("Dangerous", "ic_dangerous", "Опасный груз"));
				readOnlyServices.Children.Add(CreateServiceIndicator("HongKong", "ic_hongkong", "Отгрузка из Hong Kong"));
				readOnlyServices.Children.Add(CreateServiceIndicator("BackNds", "ic_backnds", "Возврат НДС"));
				readOnlyServices.Children.Add(CreateServiceIndicator("IsStorage", "ic_stock", "Хранение"));

				var root = new StackLayout();
				root.Children.Add(editableServices);
				root.Children.Add(readOnlyServices);
				return root;
			});
		}

		/// <summary>
		/// The page's own resources are searched first, so a page-level converter overrides an
		/// application-level one with the same key.
		/// </summary>
		private IValueConverter GetBoolInversionConverter()
		{
			if (Resources != null && Resources.TryGetValue("BoolInversionConverter", out var converter))
				return (IValueConverter)converter;
			return (IValueConverter)Application.Current.Resources["BoolInversionConverter"];
		}

		/// <summary>
		/// Draws a one-unit light grey line between rows.
		/// </summary>
		private static BoxView CreateServiceSeparator()
		{
			return new BoxView
			{
				HeightRequest = 1,
				Color = Color.FromRgb(233, 233, 233),
				VerticalOptions = LayoutOptions.Center
			};
		}

		/// <summary>
		/// The label fills the width left over after the icon, with 15 units between them.
		/// </summary>
		private static StackLayout CreateServiceContent(string icon, string text)
		{
			var content = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 15
			};
			content.Children.Add(new Image
			{
				Source = icon,
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			});
			content.Children.Add(new Label
			{
				Text = text,
				HorizontalTextAlignment = TextAlignment.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = Color.Black,
				FontSize = 16,
				Opacity = 0.87
			});
			return content;
		}

		/// <summary>
		/// The tap command comes from commandPath, and the check state is bound two-way to
		/// checkedPath. The radio button is disabled and input-transparent, so a tap reaches the
		/// surrounding layout's command. The check mark changes only when that command updates the
		/// bound property.
		/// </summary>
		private static ClickableStackLayout CreateServiceToggle(string commandPath, string checkedPath, string icon, string text, bool spaced = true)
		{
			var toggle = new ClickableStackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// Turns off the tap animation so the row does not animate on each tap.
			toggle.SetValue(ClickableStackLayout.AnimateProperty, false);
			if (spaced)
				toggle.Spacing = 15;
			toggle.SetBinding(ClickableStackLayout.CommandProperty, commandPath);

			var radioButton = new ContentRadioButton
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Color.Transparent,
				IsEnabled = false,
				InputTransparent = true
			};
			// Sets the unchecked and checked images, and the background shown while checked.
			radioButton.SetValue(ContentRadioButton.BorderImageSourceProperty, "ic_empty_checkbox");
			radioButton.SetValue(ContentRadioButton.CheckmarkImageSourceProperty, "ic_checked");
			radioButton.SetValue(ContentRadioButton.SelectedBackgroundColorProperty, Color.FromRgb(248, 248, 248));
			radioButton.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(15, 17));
			radioButton.SetBinding(ContentRadioButton.IsCheckedProperty, new Binding(checkedPath, BindingMode.TwoWay));
			radioButton.LeftContent.Add(CreateServiceContent(icon, text));

			toggle.Children.Add(radioButton);
			return toggle;
		}

		/// <summary>
		/// The indicator's visibility follows the service's boolean directly.
		/// </summary>
		private static StackLayout CreateServiceIndicator(string checkedPath, string icon, string text)
		{
			var indicator = CreateServiceContent(icon, text);
			indicator.Padding = new Thickness(15, 17);
			indicator.SetBinding(VisualElement.IsVisibleProperty, new Binding(checkedPath, BindingMode.TwoWay));
			return indicator;
		}
	}
}
