/*
 * Shows one cargo and saves each edit to it at once. It either fetches the cargo by id or takes
 * one already loaded. Load then fetches product categories, the products of the cargo's category,
 * recipients and files, and ends with Fill. Fill marks the chosen item in each list and raises the
 * computed flags. Every edit command goes through Change. Change refuses edits outside
 * CanEditServices, applies the edit to the cargo, sends the cargo's full state, and restores a
 * snapshot if the save fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Newtonsoft.Json;
using beltenix.Helpers;
using beltenix.Models;
using beltenix.Models.Cargos;
using beltenix.Services;
using beltenix.Views;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    /// <summary>
    /// One cargo: its delivery type, category and product, recipient and services, each change
    /// saved at once while the cargo has not left the China warehouse; its files and operations.
    /// </summary>
    public class DetailsPageViewModel : BaseViewModel
    {
        #region FIELDS

        private readonly CargoService cargoService = new CargoService();
        private readonly RecipientsService recipientsService = new RecipientsService();
        private readonly RequestFileService requestFileService = new RequestFileService();
        private readonly OperationsService operationsService = new OperationsService();
        private Cargo cargo;
        /// <summary>
        /// This is the category whose products are listed. It can differ from the cargo's saved
        /// category until a product is picked.
        /// </summary>
        private Guid selectedCategoryId;
        private List<SelectableData<ProductCategory>> productCategories = new List<SelectableData<ProductCategory>>();
        private List<SelectableData<Product>> products = new List<SelectableData<Product>>();
        private List<SelectableData<Recipient>> recipients = new List<SelectableData<Recipient>>();
        private List<CargoFile> files = new List<CargoFile>();
        private Recipient modelRecipientInformation;

        #endregion

        public DetailsPageViewModel(Guid cargoId)
        {
            cargo = new Cargo { Id = cargoId };
            // Load is not awaited here. The lists appear as each of its calls completes after
            // construction.
            Load(true);
        }

        public DetailsPageViewModel(Cargo cargo)
        {
            this.cargo = cargo;
            Load(false);
        }

        #region COMMANDS

        /// <summary>
        /// The option's delivery type is mapped to a transport kind id through
        /// Constants.TransportKindIDs. Fill maps back the same way to mark the option.
        /// </summary>
        public ICommand DeliveryTypeSelectedCommand => new Command<DeliveryOption>(x => Change(c => c.SxTransportKindId = Constants.TransportKindIDs[x.DeliveryType]));
        public ICommand ProductCategorySelectedCommand => new Command<ProductCategory>(SelectProductCategory);
        /// <summary>
        /// The category tapped last is saved together with the product, so a category change only
        /// reaches the cargo here.
        /// </summary>
        public ICommand ProductSelectedCommand => new Command<Product>(x => Change(c =>
        {
            c.SxCategoryCargoId = selectedCategoryId;
            c.SxProductInCategoryId = x.Id;
        }));
        /// <summary>
        /// After the change, Fill marks this recipient and updates ModelRecipientInformation.
        /// </summary>
        public ICommand RecipientCheckCommand => new Command<Recipient>(x => Change(c => c.SxRecipientId = x.Id));
        /// <summary>
        /// Each service checkbox flips one flag on the cargo. The matching read-only property is
        /// refreshed by Fill.
        /// </summary>
        public ICommand FullCheckCommand => new Command(() => Change(c => c.SxCheck = !c.SxCheck));
        public ICommand AuditCompleteCheckCommand => new Command(() => Change(c => c.SxAuditComplete = !c.SxAuditComplete));
        public ICommand DangerousCheckCommand => new Command(() => Change(c => c.SxDangerous = !c.SxDangerous));
        public ICommand HongKongCheckCommand => new Command(() => Change(c => c.SxHK = !c.SxHK));
        public ICommand BackNdsCheckCommand => new Command(() => Change(c => c.SxNDS = !c.SxNDS));
        public ICommand StorageCheckCommand => new Command(() => Change(c => c.SxStorage = !c.SxStorage));
        public ICommand DownloadFileCommand => new Command<CargoFile>(DownloadFile);
        public ICommand DeleteFileCommand => new Command<CargoFile>(DeleteFile);
        public ICommand OperationsCommand => new Command(OpenOperations);

        #endregion

        #region PROPERTIES

        public List<SelectableData<DeliveryOption>> DeliveryOptions { get; } = DeliveryOption.CreateSelectableList();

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

        public List<SelectableData<Recipient>> Recipients
        {
            get => recipients;
            set => SetValue(ref recipients, value);
        }

        public Recipient ModelRecipientInformation
        {
            get => modelRecipientInformation;
            set => SetValue(ref modelRecipientInformation, value);
        }

        public List<CargoFile> Files
        {
            get => files;
            set => SetValue(ref files, value);
        }

        /// <summary>
        /// These read the cargo directly, so bindings only see a change when Fill raises their
        /// names.
        /// </summary>
        public bool FullCheck => cargo.SxCheck;
        public bool AuditComplete => cargo.SxAuditComplete;
        public bool Dangerous => cargo.SxDangerous;
        public bool HongKong => cargo.SxHK;
        public bool BackNds => cargo.SxNDS;
        public bool IsStorage => cargo.SxStorage;

        /// <summary>
        /// Holds from the first state up to the China warehouse; a state not in Constants.Statuses
        /// (or none yet) holds nothing.
        /// </summary>
        public bool CanEditServices
        {
            get
            {
                // IndexOf returns -1 for a missing or unknown state, which fails the first test.
                // If the cargo's state were at index 2 and the consolidation status at index 4,
                // then 2 < 4 allows editing. Consolidation itself and every later state do not.
                var index = Constants.Statuses.IndexOf(cargo.CargoStateRequest?.Name);
                return index >= 0 && index < Constants.Statuses.IndexOf("Consolidation/В консолидации");
            }
        }

        public bool CanDelete => CanEditServices;

        #endregion

        #region METHODS

        private async void Load(bool loadCargo)
        {
            if (loadCargo)
                cargo = await cargoService.GetCargoById(cargo.Id) ?? cargo;
            // The products shown first are those of the cargo's saved category.
            selectedCategoryId = cargo.SxCategoryCargoId;
            ProductCategories = (await cargoService.GetCargoProductCategoriesAsync()).Select(x => new SelectableData<ProductCategory>(x)).ToList();
            await LoadProducts();
            Recipients = (await recipientsService.GetRecipientsAsync()).Select(x => new SelectableData<Recipient>(x)).ToList();
            Files = await requestFileService.SelectCargoFiles(cargo.Id);
            Fill();
        }

        private async Task LoadProducts()
        {
            Products = (await cargoService.GetCargoProductsAsync(selectedCategoryId.ToString())).Select(x => new SelectableData<Product>(x)).ToList();
        }

        /// <summary>
        /// Shows the cargo as it stands: the chosen item of each list, the recipient and the services.
        /// </summary>
        private void Fill()
        {
            Select(DeliveryOptions, x => Constants.TransportKindIDs[x.DeliveryType] == cargo.SxTransportKindId);
            Select(ProductCategories, x => x.Id == selectedCategoryId);
            Select(Products, x => x.Id == cargo.SxProductInCategoryId);
            Select(Recipients, x => x.Id == cargo.SxRecipientId);
            // The first selected recipient is shown in detail, or null if none matches.
            ModelRecipientInformation = Recipients.FirstOrDefault(x => x.IsSelected)?.Data;
            // These properties are computed from the cargo, so after any change to it they are
            // raised by name.
            foreach (var name in new[] { nameof(FullCheck), nameof(AuditComplete), nameof(Dangerous), nameof(HongKong), nameof(BackNds), nameof(IsStorage), nameof(CanEditServices), nameof(CanDelete) })
                OnPropertyChanged(name);
        }

        private static void Select<T>(IEnumerable<SelectableData<T>> items, Func<T, bool> isSelected)
        {
            // Every item is set, to true or false, so an earlier selection is cleared in the same
            // pass.
            foreach (var item in items)
                item.IsSelected = isSelected(item.Data);
        }

        /// <summary>
        /// Products are loaded for the category tapped; the category is saved with the product.
        /// </summary>
        private async void SelectProductCategory(ProductCategory category)
        {
            if (!CanEditServices)
                return;
            // Only the local category changes, and the cargo is not saved. Fill then marks this
            // category, and the new product list is checked against the cargo's saved product.
            selectedCategoryId = category.Id;
            await LoadProducts();
            Fill();
        }

        /// <summary>
        /// Applies the change and saves the cargo; a failed save puts the cargo back as it was.
        /// </summary>
        private async void Change(Action<Cargo> change)
        {
            if (!CanEditServices)
                return;
            // The cargo is serialized before the change, so a failed save can copy those values
            // back into the same object.
            var before = JsonConvert.SerializeObject(cargo);
            change(cargo);
            // The change is shown before the server answers.
            Fill();
            // Unset ids are sent as null rather than as an empty Guid.
            Guid? IdOrNull(Guid id) => id == Guid.Empty ? (Guid?)null : id;
            // The request carries the cargo's whole editable state, not only the field that
            // changed.
            var saved = await cargoService.UpdateCargoAsync(new CargoUpdateRequest
            {
                Id = cargo.Id,
                Name = cargo.SxName,
                Notes = cargo.SxNote,
                DeclarationNumber = cargo.SxDeclarationNumber,
                TransportKindId = cargo.SxTransportKindId,
                ProductCategoryId = IdOrNull(cargo.SxCategoryCargoId),
                ProductId = IdOrNull(cargo.SxProductInCategoryId),
                RecipientId = IdOrNull(cargo.SxRecipientId),
                Weight = cargo.SxWeight,
                Volume = cargo.SxVolume,
                Price = cargo.SxPrice,
                PlacesAmount = cargo.SxPlaceAmount,
                IsFullCheck = cargo.SxCheck,
                IsAuditComplete = cargo.SxAuditComplete,
                IsDangerous = cargo.SxDangerous,
                FromHongKong = cargo.SxHK,
                IsBackNds = cargo.SxNDS,
                IsStorage = cargo.SxStorage
            });
            if (!saved)
            {
                JsonConvert.PopulateObject(before, cargo);
                Fill();
                UserDialogs.Instance.Alert("Не удалось сохранить изменения", "Ошибка", "OK");
            }
        }

        private async void DownloadFile(CargoFile file)
        {
            var data = await requestFileService.GetFileData(file.Id);
            // An empty byte array is treated as a failed download.
            if (data.Length == 0)
            {
                UserDialogs.Instance.Alert("Не удалось загрузить файл", "Ошибка", "OK");
                return;
            }
            // The toast shows whatever the platform download service returns for the saved file.
            UserDialogs.Instance.Toast($"Файл сохранён: {DependencyService.Get<IDownloadService>().DownloadFile(data, file.Name)}");
        }

        private async void DeleteFile(CargoFile file)
        {
            if (await requestFileService.DeleteCargoFileAsync(file.Id))
                Files = await requestFileService.SelectCargoFiles(cargo.Id);
            else
                UserDialogs.Instance.Alert("Не удалось удалить файл", "Ошибка", "OK");
        }

        private async void OpenOperations()
        {
            // The operations are fetched before navigating, and handed to the page with the
            // cargo's id and number.
            var operations = await operationsService.GetOperationsByRequestId(cargo.Id);
            await Navigation.PushAsync(new OperationsPage(cargo.Id, cargo.SxNumber, operations));
        }

        #endregion
    }
}
