/*
 * Backs the new cargo form. The user picks a product category, then a product from that category,
 * a delivery option and a recipient from expandable lists, fills the text and number fields and
 * toggles six service flags. The create command sends all of it as one CargoCreationRequest.
 * Categories and recipients arrive through OnAppearing, while products are fetched each time a
 * category is picked. Every change that passes through the OnPropertyChanged override is followed
 * by a CanCreateCargo notice, so a control bound to it tracks the form. On success the modal
 * closes and the new id is broadcast as "CreatedCargo"; a null id shows an error alert instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using beltenix.Models;
using beltenix.Models.Cargos;
using beltenix.Services;
using beltenix.Views;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    public class NewCargoViewModel : BaseViewModel
    {
        #region FIELDS

        private readonly CargoService cargoService = new CargoService();
        private readonly RecipientsService recipientsService = new RecipientsService();
        /// <summary>
        /// AmountPlaces stays the entry's raw text; CanCreateCargo checks it with int.TryParse, and
        /// CreateNewRequest parses it with int.Parse.
        /// </summary>
        private string declarationNumber, productName, amountPlaces, userNote;
        private double weight, price, volume;
        private List<SelectableData<ProductCategory>> productCategories;
        private List<SelectableData<Product>> products;
        private List<SelectableData<Recipient>> recipients;
        /// <summary>
        /// These four choices are plain fields, not properties with setters, so the commands
        /// announce their name properties by hand with OnPropertyChanged.
        /// </summary>
        private ProductCategory selectedProductCategory;
        private Product selectedProduct;
        private DeliveryOption selectedTransportKind;
        private Recipient selectedRecipient;
        private bool isCategoriesExpanded, isProductsExpanded, isDeliveryTypesExpanded, isRecipientExpanded;
        private bool isFullCheck, isAuditComplete, isDangerous, isBackNds, fromHongKong, isStorage;
        /// <summary>
        /// Starts true and is set back to true on every OnAppearing; only CreateNewRecipientCommand
        /// turns it off.
        /// </summary>
        private bool canClear = true;

        #endregion FIELDS

        public NewCargoViewModel()
        {
            // The options are built once and the property has no setter, so later code only
            // changes each item's IsSelected.
            DeliveryOptions = DeliveryOption.CreateSelectableList();
        }

        #region COMMANDS

        /// <summary>
        /// Each command property is expression-bodied, so every read builds a new Command around
        /// the same handler.
        /// </summary>
        public ICommand ProductCategorySelectedCommand => new Command<ProductCategory>(ProductCategorySelected);
        /// <summary>
        /// Without the explicit notice, SelectedProductName would keep its old value on screen,
        /// because selectedProduct is a field; the notice also brings the CanCreateCargo notice
        /// with it.
        /// </summary>
        public ICommand ProductSelectedCommand => new Command<Product>(x =>
        {
            selectedProduct = x;
            Select(Products, x);
            IsProductsExpanded = false;
            OnPropertyChanged(nameof(SelectedProductName));
        });
        public ICommand DeliveryTypeSelectedCommand => new Command<DeliveryOption>(x =>
        {
            selectedTransportKind = x;
            Select(DeliveryOptions, x);
            IsDeliveryTypesExpanded = false;
            OnPropertyChanged(nameof(SelectedTransportKindName));
        });
        /// <summary>
        /// Unlike the other pickers, this one receives the SelectableData wrapper and unwraps Data;
        /// the SelectedRecipient setter raises its own change notice.
        /// </summary>
        public ICommand RecipientCheckCommand => new Command<SelectableData<Recipient>>(x =>
        {
            SelectedRecipient = x.Data;
            Select(Recipients, x.Data);
            IsRecipientExpanded = false;
        });
        public ICommand CreateNewRecipientCommand => new Command(() =>
        {
            // The form keeps what is typed while the recipient is made.
            CanClear = false;
            // No recipient is passed, so the page receives its parameter's default of null.
            Navigation.PushModalAsync(new DeliveryTypeSelectionView());
        });
        /// <summary>
        /// The six toggles only flip their flag; none of the flags takes part in CanCreateCargo.
        /// </summary>
        public ICommand FullCheckCommand => new Command(() => IsFullCheck = !IsFullCheck);
        public ICommand AuditCompleteCommand => new Command(() => IsAuditComplete = !IsAuditComplete);
        public ICommand DangerousCheckCommand => new Command(() => IsDangerous = !IsDangerous);
        public ICommand BackNdsCheckCommand => new Command(() => IsBackNds = !IsBackNds);
        public ICommand FromHongKongCheckCommand => new Command(() => FromHongKong = !FromHongKong);
        public ICommand StorageCheckCommand => new Command(() => IsStorage = !IsStorage);
        /// <summary>
        /// CreateNewRequest reads the four selections and parses AmountPlaces directly;
        /// CanCreateCargo is the property that requires all of them to be set and parseable.
        /// </summary>
        public ICommand CreateNewRequestCommand => new Command(CreateNewRequest);

        #endregion COMMANDS
        #region PROPERTIES

        public string DeclarationNumber
        {
            get => declarationNumber;
            set => SetValue(ref declarationNumber, value);
        }

        public string ProductName
        {
            get => productName;
            set => SetValue(ref productName, value);
        }

        public double Weight
        {
            get => weight;
            set => SetValue(ref weight, value);
        }

        public double Price
        {
            get => price;
            set => SetValue(ref price, value);
        }

        public double Volume
        {
            get => volume;
            set => SetValue(ref volume, value);
        }

        public string AmountPlaces
        {
            get => amountPlaces;
            set => SetValue(ref amountPlaces, value);
        }

        public string UserNote
        {
            get => userNote;
            set => SetValue(ref userNote, value);
        }

        public List<SelectableData<ProductCategory>> ProductCategories
        {
            get => productCategories;
            set => SetValue(ref productCategories, value);
        }

        public List<SelectableData<Product>> Products
        {
            get => products;
            set => SetValue(ref products, value);
        }

        /// <summary>
        /// The delivery options need no loading, so this list stays the same instance for the life
        /// of the view model.
        /// </summary>
        public List<SelectableData<DeliveryOption>> DeliveryOptions { get; }

        public List<SelectableData<Recipient>> Recipients
        {
            get => recipients;
            set => SetValue(ref recipients, value);
        }

        public Recipient SelectedRecipient
        {
            get => selectedRecipient;
            set => SetValue(ref selectedRecipient, value);
        }

        /// <summary>
        /// These names are null until the matching choice is made, and become null again when a
        /// product is cleared by a new category.
        /// </summary>
        public string SelectedProductCategoryName => selectedProductCategory?.Name;

        public string SelectedProductName => selectedProduct?.Name;

        public string SelectedTransportKindName => selectedTransportKind?.Name;

        public bool IsCategoriesExpanded
        {
            get => isCategoriesExpanded;
            set => SetValue(ref isCategoriesExpanded, value);
        }

        public bool IsProductsExpanded
        {
            get => isProductsExpanded;
            set => SetValue(ref isProductsExpanded, value);
        }

        public bool IsDeliveryTypesExpanded
        {
            get => isDeliveryTypesExpanded;
            set => SetValue(ref isDeliveryTypesExpanded, value);
        }

        public bool IsRecipientExpanded
        {
            get => isRecipientExpanded;
            set => SetValue(ref isRecipientExpanded, value);
        }

        public bool IsFullCheck
        {
            get => isFullCheck;
            set => SetValue(ref isFullCheck, value);
        }

        public bool IsAuditComplete
        {
            get => isAuditComplete;
            set => SetValue(ref isAuditComplete, value);
        }

        public bool IsDangerous
        {
            get => isDangerous;
            set => SetValue(ref isDangerous, value);
        }

        public bool IsBackNds
        {
            get => isBackNds;
            set => SetValue(ref isBackNds, value);
        }

        public bool FromHongKong
        {
            get => fromHongKong;
            set => SetValue(ref fromHongKong, value);
        }

        public bool IsStorage
        {
            get => isStorage;
            set => SetValue(ref isStorage, value);
        }

        /// <summary>
        /// Whether the page empties its fields when it disappears.
        /// </summary>
        public bool CanClear
        {
            get => canClear;
            set => SetValue(ref canClear, value);
        }

        /// <summary>
        /// Every field but the note is required ("*все поля обязательны к заполонению").
        /// </summary>
        public bool CanCreateCargo =>
            !string.IsNullOrWhiteSpace(DeclarationNumber) && !string.IsNullOrWhiteSpace(ProductName)
            && Weight > 0 && Price > 0 && Volume > 0 && int.TryParse(AmountPlaces, out var places) && places > 0
            && selectedProductCategory != null && selectedProduct != null && selectedTransportKind != null && SelectedRecipient != null;

        #endregion PROPERTIES
        #region METHODS

        /// <summary>
        /// Categories load once; recipients on every appearance, so one made meanwhile is listed.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();
            // Resets the flag that CreateNewRecipientCommand cleared, so the form's fields are
            // kept only while the recipient page was open.
            CanClear = true;
            // Disposing the loading scope ends the busy indicator when the block exits, including
            // when a service call throws.
            using (UserDialogs.Instance.Loading())
            {
                // The null check makes categories load only on the first appearance; the list then
                // keeps its selection between appearances.
                if (ProductCategories == null)
                    ProductCategories = (await cargoService.GetCargoProductCategoriesAsync()).Select(x => new SelectableData<ProductCategory>(x)).ToList();
                // Recipients are rebuilt as new wrappers every time, so the tick is restored by
                // Id. For example, if the recipient with Id 5 was chosen before, the fresh row for
                // Id 5 is marked selected again, even though it wraps a new object.
                Recipients = (await recipientsService.GetRecipientsAsync())
                    .Select(x => new SelectableData<Recipient>(x) { IsSelected = x.Id == SelectedRecipient?.Id }).ToList();
            }
        }

        /// <summary>
        /// Any call that reaches this override is followed by a CanCreateCargo notice.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // The base call is not virtual, so no recursion is possible; the check only stops
            // CanCreateCargo from being announced twice when it is the property named.
            if (propertyName != nameof(CanCreateCargo))
                base.OnPropertyChanged(nameof(CanCreateCargo));
        }

        private async void ProductCategorySelected(ProductCategory category)
        {
            selectedProductCategory = category;
            // A product belongs to one category, so choosing a category drops the earlier product,
            // and CanCreateCargo turns false until a new product is picked.
            selectedProduct = null;
            Select(ProductCategories, category);
            IsCategoriesExpanded = false;
            OnPropertyChanged(nameof(SelectedProductCategoryName));
            OnPropertyChanged(nameof(SelectedProductName));
            // The product list is replaced only after the await, so until the fetch returns, the
            // previous category's products stay listed.
            Products = (await cargoService.GetCargoProductsAsync(category.Id.ToString())).Select(x => new SelectableData<Product>(x)).ToList();
        }

        /// <summary>
        /// Marks exactly the items whose Data equals the given value under object.Equals and clears
        /// all the others; with several equal items, all of them are marked.
        /// </summary>
        private static void Select<T>(IEnumerable<SelectableData<T>> items, T data)
        {
            foreach (var item in items)
                item.IsSelected = Equals(item.Data, data);
        }

        private async void CreateNewRequest()
        {
            string id;
            using (UserDialogs.Instance.Loading())
            {
                // A single DeliveryOption gives both ids: its DeliveryType is the key into two
                // Constants tables. The double fields are cast to decimal for the request.
                id = await cargoService.CreateCargoAsync(new CargoCreationRequest
                {
                    Name = ProductName,
                    Notes = UserNote,
                    DeclarationNumber = DeclarationNumber,
                    CargoKindId = Constants.CargoKindIDs[selectedTransportKind.DeliveryType],
                    TransportKindId = Constants.TransportKindIDs[selectedTransportKind.DeliveryType],
                    ProductCategoryId = selectedProductCategory.Id,
                    ProductId = selectedProduct.Id,
                    RecipientId = SelectedRecipient.Id,
                    Weight = (decimal)Weight,
                    Volume = (decimal)Volume,
                    Price = (decimal)Price,
                    PlacesAmount = int.Parse(AmountPlaces),
                    IsFullCheck = IsFullCheck,
                    IsAuditComplete = IsAuditComplete,
                    IsDangerous = IsDangerous,
                    FromHongKong = FromHongKong,
                    IsBackNds = IsBackNds,
                    IsStorage = IsStorage
                });
            }

            // A null id stands for a failed creation; the user stays on the form with every entry
            // still filled in.
            if (id == null)
            {
                UserDialogs.Instance.Alert("Не удалось создать груз", "Ошибка", "OK");
                return;
            }

            // The modal is closed before the message is sent, so subscribers act once the form is
            // gone.
            await Navigation.PopModalAsync();
            // Here the id string is itself the sender and the message has no argument, so a
            // subscriber must subscribe as Subscribe<string> under "CreatedCargo".
            MessagingCenter.Send(id, "CreatedCargo");
        }

        #endregion METHODS
    }
}
