/*
 * Builds the transport-kind choices at construction and starts loading product categories without
 * awaiting them, so CategoriesList stays null until that request returns. The two selection
 * commands store the tapped item, mark only the matching entry as selected, and notify the name
 * shown. Calc checks the input, fetches the user profile under a loading dialog, picks the tariff
 * for the chosen transport kind, and shows the price in an alert.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using beltenix.Enums;
using beltenix.Models;
using beltenix.Services;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    /// <summary>
    /// Prices a delivery with the user's tariff for the chosen transport kind: the weight at the
    /// tariff's SxNotDanger rate plus SxInsurance percent of the invoice price.
    /// </summary>
    public class CalcPageViewModel : BaseViewModel
    {
        private readonly UserProfileService userProfileService;
        private readonly CargoService cargoService;
        private double weight, volume, invoicePrice;
        private DeliveryOption selectedTransportKind;
        private Categorie selectedCategorie;
        private List<SelectableData<Categorie>> categoriesList;

        public CalcPageViewModel()
        {
            userProfileService = new UserProfileService();
            cargoService = new CargoService();
            DeliveryOptions = DeliveryOption.CreateSelectableList();
            LoadCategories();
        }

        #region PROPERTIES

        public double Weight
        {
            get => weight;
            set => SetValue(ref weight, value);
        }

        public double Volume
        {
            get => volume;
            set => SetValue(ref volume, value);
        }

        public double InvoicePrice
        {
            get => invoicePrice;
            set => SetValue(ref invoicePrice, value);
        }

        public List<SelectableData<DeliveryOption>> DeliveryOptions { get; }

        public string SelectedTransportKindName => selectedTransportKind?.Name;

        public List<SelectableData<Categorie>> CategoriesList
        {
            get => categoriesList;
            set => SetValue(ref categoriesList, value);
        }

        public string SelectedCategorie => selectedCategorie?.Name;

        public ICommand DeliveryTypeSelectedCommand => new Command<DeliveryOption>(x =>
        {
            selectedTransportKind = x;
            // Clears every other mark, so only the tapped option is shown as selected.
            DeliveryOptions.ForEach(o => o.IsSelected = o.Data == x);
            OnPropertyChanged(nameof(SelectedTransportKindName));
        });

        public ICommand CategoriesSelectCommand => new Command<Categorie>(x =>
        {
            selectedCategorie = x;
            // Null-conditional because the categories may not have loaded yet; a tap before then
            // only stores the choice.
            CategoriesList?.ForEach(o => o.IsSelected = o.Data == x);
            OnPropertyChanged(nameof(SelectedCategorie));
        });

        public ICommand Calc => new Command(Calculate);

        #endregion PROPERTIES
        #region METHODS

        private async void LoadCategories()
        {
            // Only each category's Name is copied into a new Categorie, so selection compares
            // these new objects, not the service's.
            CategoriesList = (await cargoService.GetCargoProductCategoriesAsync())
                .Select(x => new SelectableData<Categorie>(new Categorie { Name = x.Name })).ToList();
        }

        private async void Calculate()
        {
            // A zero or negative weight, or no transport kind, stops here before any request is
            // made.
            if (Weight <= 0 || selectedTransportKind == null)
            {
                UserDialogs.Instance.Alert("Укажите вес и способ доставки", "Калькулятор", "OK");
                return;
            }

            User user;
            using (UserDialogs.Instance.Loading("Loading"))
            {
                user = await userProfileService.GetUserInformationAsync();
            }

            // Avia uses MeestTarif, Sea uses MeestTarifSea, and any other kind uses
            // MeestTarifTrain; a missing user or tariff leaves rate null.
            var rate = user == null ? (decimal?)null
                : selectedTransportKind.DeliveryType == EDeliveryType.Avia ? user.MeestTarif?.SxNotDanger
                : selectedTransportKind.DeliveryType == EDeliveryType.Sea ? user.MeestTarifSea?.SxNotDanger
                : user.MeestTarifTrain?.SxNotDanger;
            // Insurance follows the same choice; when it is null it counts as 0 percent below.
            var insurance = user == null ? null
                : selectedTransportKind.DeliveryType == EDeliveryType.Avia ? user.MeestTarif?.SxInsurance
                : selectedTransportKind.DeliveryType == EDeliveryType.Sea ? user.MeestTarifSea?.SxInsurance
                : user.MeestTarifTrain?.SxInsurance;
            if (rate == null)
            {
                UserDialogs.Instance.Alert("Тариф для этого способа доставки не найден", "Калькулятор", "OK");
                return;
            }

            // Weight and invoice price are doubles cast to decimal, and the total shows up to two
            // decimals. For example, 10 kg at rate 4.5 with a 200 invoice at 2% gives 45 + 4,
            // shown as "49 $".
            UserDialogs.Instance.Alert($"Стоимость доставки: {Price((decimal)Weight, rate.Value, (decimal)InvoicePrice, insurance ?? 0):0.##} $", "Калькулятор", "OK");
        }

        /// <summary>
        /// The weight at the rate per kilogram, plus the insurance percent of the invoice price.
        /// </summary>
        private static decimal Price(decimal weight, decimal rate, decimal invoicePrice, decimal insurancePercent)
        {
            // Multiplying before dividing by 100 keeps decimal precision: 250 × 1.5 / 100 = 3.75.
            return weight * rate + invoicePrice * insurancePercent / 100;
        }

        #endregion METHODS
    }
}
