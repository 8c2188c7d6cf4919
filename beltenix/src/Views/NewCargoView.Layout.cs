/*
 * Builds the new-cargo form in code: a navigation bar whose close button calls OnBackNavigation
 * sits above a scrolling stack of bound entries and expandable pickers, followed by a create
 * button bound to CreateNewRequestCommand and CanCreateCargo.
 */
using System.Windows.Input;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Expandable;

using beltenix.Behaviors;
using beltenix.Controls;
using beltenix.ViewModels;

namespace beltenix.Views
{
    public partial class NewCargoView : BaseContentPage
    {
        private NewCargoView ParentPage;
        /// <summary>
        /// The amount-of-places entry binds OneWayToSource, so typed text reaches AmountPlaces but
        /// view-model changes never refresh it.
        /// </summary>
        private TitledEntry titledEntryNumber, titledEntryGoodName, titledEntryWeight, titledEntryPrice, titledEntryVolume, titledEntryAmountPlaces;
        private StackLayout ProductCategoryStackLayout, ProductStackLayout, DeliveryTypesStackLayout, RecipientsStackLayout, ServicesExpStackLayout;
        /// <summary>
        /// Each header stack layout serves as both the primary view and the touch target of its
        /// expandable.
        /// </summary>
        private ExpandableView ProductCategoryExpandableView, ProductExpandableView, DeliveryTypesExpandableView, RecipientsExpandableView, ServicesExpandableView;
        private Image ExpandArrowImage;

        private void InitializeComponent()
        {
            var calculatorConverter = (IValueConverter)Application.Current.Resources["CalculatorValueConverter"];

            BoxView CreateSeparator() => new BoxView
            {
                BackgroundColor = Color.FromHex("#E9E9E9"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill
            };

            TitledEntry CreateEntry(string placeholder, string path, IValueConverter converter, bool numeric, BindingMode mode)
            {
                var entry = new TitledEntry { Margin = new Thickness(16) };
                entry.SetValue(TitledEntry.PlaceholderProperty, placeholder);
                entry.SetValue(TitledEntry.FontSizeProperty, 16);
                entry.SetValue(TitledEntry.TitleFontSizeProperty, 12);
                entry.SetValue(TitledEntry.PlaceholderColorProperty, Color.Black);
                entry.SetValue(TitledEntry.TitleColorProperty, Color.Black);
                if (numeric)
                    entry.SetValue(TitledEntry.KeyboardTypeProperty, Keyboard.Numeric);
                entry.SetBinding(TitledEntry.TextProperty, new Binding(path, mode, converter));
                return entry;
            }

            StackLayout CreateHeader(string title, string valuePath)
            {
                var titleLabel = new Label
                {
                    Text = title,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 16,
                    TextColor = Color.Black,
                    Opacity = 0.87,
                    FontFamily = Fonts.FontRobotoRegular
                };
                var valueLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontSize = 14,
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.End
                };
                valueLabel.SetBinding(Label.TextProperty, valuePath);

                return new StackLayout
                {
                    Spacing = 0,
                    Padding = new Thickness(15, 0),
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 65,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 0,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(0, 0, 15, 0),
                            Children = { titleLabel, valueLabel }
                        },
                        new Image
                        {
                            Source = "ic_expand",
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        }
                    }
                };
            }

            ExpandableView CreateExpandable(View header, DataTemplate template, string isExpandedPath, bool animateCollapse)
            {
                var expandable = new ExpandableView { TouchHandlerView = header, Spacing = 0 };
                expandable.SetValue(ExpandableView.ExpandAnimationLengthProperty, 100u);
                if (animateCollapse)
                    expandable.SetValue(ExpandableView.CollapseAnimationLengthProperty, 50u);
                if (isExpandedPath != null)
                    expandable.SetBinding(ExpandableView.IsExpandedProperty, isExpandedPath);
                expandable.SetValue(ExpandableView.PrimaryViewProperty, header);
                expandable.SetValue(ExpandableView.SecondaryViewTemplateProperty, template);
                return expandable;
            }

            ParentPage = this;
            Icon = "ic_newcargo";
            Title = "Новый груз";

            var closeButton = new ImageButton
            {
                Source = "ic_close_popup",
                Padding = new Thickness(20, 0),
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            closeButton.Clicked += OnBackNavigation;

            var titleLabel = new Label
            {
                Text = "Новый груз",
                FontSize = 20,
                TextColor = Color.Black,
                FontFamily = Fonts.FontRobotoRegular,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var navigationBar = new NavigationBar
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(0)
            };
            Grid.SetRow(navigationBar, 0);
            navigationBar.LeftToolbarItems.Add(closeButton);
            navigationBar.CentralToolBarItems.Add(titleLabel);

            titledEntryNumber = CreateEntry("Трекномер*", "DeclarationNumber", null, false, BindingMode.Default);
            titledEntryNumber.Behaviors.Add(new SpacelessBehavior());
            titledEntryGoodName = CreateEntry("Наименование*", "ProductName", null, false, BindingMode.Default);
            titledEntryWeight = CreateEntry("Вес, кг*", "Weight", calculatorConverter, true, BindingMode.Default);
            titledEntryPrice = CreateEntry("Стоимость, USD*", "Price", calculatorConverter, true, BindingMode.Default);
            titledEntryVolume = CreateEntry("Объем, м3*", "Volume", calculatorConverter, true, BindingMode.Default);
            titledEntryAmountPlaces = CreateEntry("Количество мест, шт*", "AmountPlaces", null, true, BindingMode.OneWayToSource);

            var noteEntry = new TitledEntry { Opacity = 0.87 };
            noteEntry.SetValue(TitledEntry.FontSizeProperty, 14);
            noteEntry.SetValue(TitledEntry.TitleFontSizeProperty, 12);
            noteEntry.SetValue(TitledEntry.PlaceholderColorProperty, Color.FromHex("#999999"));
            noteEntry.SetValue(TitledEntry.TitleColorProperty, Color.Black);
            noteEntry.SetBinding(TitledEntry.TextProperty, "UserNote");
            noteEntry.SetValue(TitledEntry.PlaceholderProperty, "Ваши примечания:");

            var noteLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(16, 17),
                Spacing = 0,
                Children = { noteEntry }
            };

            ProductCategoryStackLayout = CreateHeader("Категория товара*", "SelectedProductCategoryName");
            ProductCategoryExpandableView = CreateExpandable(ProductCategoryStackLayout,
                CreateProductCategoriesTemplate(),
                "IsCategoriesExpanded", true);

            ProductStackLayout = CreateHeader("Товар*", "SelectedProductName");
            ProductExpandableView = CreateExpandable(ProductStackLayout,
                CreateProductsTemplate(),
                "IsProductsExpanded", true);

            DeliveryTypesStackLayout = CreateHeader("Вид перевозки*", "SelectedTransportKindName");
            DeliveryTypesExpandableView = CreateExpandable(DeliveryTypesStackLayout,
                CreateDeliveryTypesTemplate(),
                "IsDeliveryTypesExpanded", true);

            var recipientTitleLabel = new Label
            {
                Text = "Получатель*",
                FontSize = 16,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                Opacity = 0.87,
                FontFamily = Fonts.FontRobotoRegular,
                LineBreakMode = LineBreakMode.MiddleTruncation
            };
            var recipientNameLabel = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.End
            };
            recipientNameLabel.SetBinding(Label.TextProperty, "SelectedRecipient.Name");
            var recipientInfoLabel = new Label
            {
                FontSize = 10,
                TextColor = Color.FromHex("#757575"),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            recipientInfoLabel.SetBinding(Label.TextProperty, "SelectedRecipient.RecipientLongInfo");

            RecipientsStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15, 0),
                Spacing = 0,
                HeightRequest = 65,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(0, 0, 15, 0),
                        Children =
                        {
                            recipientTitleLabel,
                            new StackLayout
                            {
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                Spacing = 0,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Children = { recipientNameLabel, recipientInfoLabel }
                            }
                        }
                    },
                    new Image
                    {
                        Source = "ic_expand",
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Center
                    }
                }
            };
            RecipientsExpandableView = CreateExpandable(RecipientsStackLayout,
                CreateRecipientsTemplate(),
                "IsRecipientExpanded", false);

            ExpandArrowImage = new Image
            {
                Source = "ic_expand",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            ServicesExpStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15, 0),
                HeightRequest = 65,
                Children =
                {
                    new Label
                    {
                        Text = "Услуги",
                        FontSize = 16,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        TextColor = Color.Black,
                        Opacity = 0.87,
                        FontFamily = Fonts.FontRobotoRegular
                    },
                    ExpandArrowImage
                }
            };
            ServicesExpandableView = CreateExpandable(ServicesExpStackLayout,
                new DataTemplate(typeof(NewCargoServicesView)),
                null, false);

            var requiredFieldsLabel = new Label
            {
                Text = "*все поля обязательны к заполонению",
                TextColor = Color.FromHex("#666666"),
                Margin = new Thickness(16),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 12
            };

            var createButton = new Button
            {
                BackgroundColor = Color.FromHex("#FA4238"),
                Text = "Создать",
                TextColor = Color.White,
                FontSize = 16,
                FontFamily = Fonts.FontRobotoRegular,
                HeightRequest = 50,
                CornerRadius = 0
            };
            createButton.SetBinding(Button.CommandProperty, "CreateNewRequestCommand");
            createButton.SetBinding(VisualElement.IsEnabledProperty, "CanCreateCargo");

            var contentLayout = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    titledEntryNumber,
                    CreateSeparator(),
                    titledEntryGoodName,
                    CreateSeparator(),
                    titledEntryWeight,
                    CreateSeparator(),
                    titledEntryPrice,
                    CreateSeparator(),
                    titledEntryVolume,
                    CreateSeparator(),
                    titledEntryAmountPlaces,
                    CreateSeparator(),
                    noteLayout,
                    CreateSeparator(),
                    ProductCategoryExpandableView,
                    CreateSeparator(),
                    ProductExpandableView,
                    CreateSeparator(),
                    DeliveryTypesExpandableView,
                    CreateSeparator(),
                    RecipientsExpandableView,
                    CreateSeparator(),
                    ServicesExpandableView,
                    CreateSeparator(),
                    requiredFieldsLabel,
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Fill,
                        Padding = new Thickness(0),
                        Children = { createButton }
                    }
                }
            };

            var scrollView = new ScrollView
            {
                Margin = new Thickness(0, 5, 0, 0),
                Content = contentLayout
            };
            Grid.SetRow(scrollView, 1);

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            grid.Children.Add(navigationBar);
            grid.Children.Add(scrollView);

            Content = grid;
        }
    }
}
