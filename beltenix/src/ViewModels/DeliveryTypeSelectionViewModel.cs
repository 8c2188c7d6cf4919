/*
 * Edits a new or existing recipient on a modal page, then saves it through RecipientsService. An
 * existing recipient is copied straight into the fields, so the City and StreetSearch setters do
 * not clear the copied branch and street. Two flags encode the three delivery types. Changing the
 * city resets its dependent choices, and typing a street name runs a search whose stale results
 * are dropped. Every property change also re-raises CanSave. A successful Save closes the page and
 * broadcasts the recipient under "SavedRecipient".
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using beltenix.Models;
using beltenix.Services;
using beltenix.Views;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    /// <summary>
    /// A recipient made or changed: its delivery type (pickup, branch or door), name and phone,
    /// then a city with a branch, or a city with a street, house and flat.
    /// </summary>
    public class DeliveryTypeSelectionViewModel : BaseViewModel
    {
        #region FIELDS

        private readonly RecipientsService recipientsService = new RecipientsService();
        private readonly StreetService streetService = new StreetService();
        private readonly Guid recipientId;
        private string name, phone, house, flat, streetSearch;
        /// <summary>
        /// A new recipient starts as pickup. isPickup takes precedence; only when it is false does
        /// isDoor decide between door and branch.
        /// </summary>
        private bool isPickup = true, isDoor;
        private City city;
        private MeestBranch branch;
        private Street street;
        private List<Street> streets;

        #endregion FIELDS

        /// <summary>
        /// With no recipient, recipientId stays Guid.Empty. That makes Title show the new-recipient
        /// text and makes Save create rather than update.
        /// </summary>
        public DeliveryTypeSelectionViewModel(Recipient recipient = null)
        {
            if (recipient == null)
                return;
            recipientId = recipient.Id;
            name = recipient.Name;
            phone = recipient.Phone;
            isPickup = recipient.SxType == Constants.PickupSxType;
            isDoor = recipient.Door;
            city = recipient.City;
            branch = recipient.Branch;
            street = recipient.Street;
            // The search text starts as the stored street's name, so the street is shown without a
            // search being triggered.
            streetSearch = street?.Name;
            house = recipient.House;
            flat = recipient.Flat;
        }

        #region COMMANDS

        public ICommand NavigateBackCommand => new Command(() => Navigation.PopModalAsync());
        /// <summary>
        /// IsBranch is passed on, so branch delivery only lists cities that have branches. Setting
        /// City through the callback clears the branch and street.
        /// </summary>
        public ICommand SelectCityCommand => new Command(() =>
            Navigation.PushModalAsync(new CitiesPage(x => City = x, IsBranch)));
        public ICommand SelectBranchCommand => new Command(() =>
            Navigation.PushModalAsync(new BranchesPage(x => Branch = x, City.Id)));
        /// <summary>
        /// The order matters. Street is set first, so the StreetSearch setter sees text equal to
        /// the street's name and neither clears the street nor searches. Clearing Streets then
        /// hides the suggestions.
        /// </summary>
        public ICommand StreetSelectedCommand => new Command<Street>(x =>
        {
            Street = x;
            StreetSearch = x.Name;
            Streets = null;
        });
        public ICommand SaveCommand => new Command(Save);

        #endregion COMMANDS
        #region PROPERTIES

        public string Title => recipientId == Guid.Empty ? "Новый получатель" : "Получатель";

        public bool IsPickup
        {
            get => isPickup;
            set => SetDeliveryType(value, true, false);
        }

        public bool IsBranch
        {
            get => !isPickup && !isDoor;
            set => SetDeliveryType(value, false, false);
        }

        public bool IsDoor
        {
            get => !isPickup && isDoor;
            set => SetDeliveryType(value, false, true);
        }

        public string Name
        {
            get => name;
            set => SetValue(ref name, value);
        }

        public string Phone
        {
            get => phone;
            set => SetValue(ref phone, value);
        }

        public City City
        {
            get => city;
            set
            {
                // The branch, street and search text belong to the old city, so they are dropped
                // only when the city actually changed.
                if (SetValue(ref city, value))
                {
                    Branch = null;
                    Street = null;
                    StreetSearch = null;
                }
            }
        }

        public MeestBranch Branch
        {
            get => branch;
            set => SetValue(ref branch, value);
        }

        public Street Street
        {
            get => street;
            set => SetValue(ref street, value);
        }

        /// <summary>
        /// The street's name as typed; the city's streets starting with it are offered to pick from.
        /// </summary>
        public string StreetSearch
        {
            get => streetSearch;
            set
            {
                // Typing new text drops the picked street and starts a new search. Text equal to
                // the picked street's name is skipped, as after a pick.
                if (!SetValue(ref streetSearch, value) || value == Street?.Name)
                    return;
                Street = null;
                SearchStreets(value);
            }
        }

        public List<Street> Streets
        {
            get => streets;
            set => SetValue(ref streets, value);
        }

        public string House
        {
            get => house;
            set => SetValue(ref house, value);
        }

        public string Flat
        {
            get => flat;
            set => SetValue(ref flat, value);
        }

        /// <summary>
        /// Name and phone always; a city with a branch, or a city with a street and house, unless picked up.
        /// </summary>
        public bool CanSave =>
            !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(Phone)
            && (IsPickup || City != null && (IsBranch ? Branch != null : Street != null && !string.IsNullOrWhiteSpace(House)));

        #endregion PROPERTIES
        #region METHODS

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Every property change also raises CanSave, so the save button tracks all fields. The
            // check stops CanSave from raising itself again.
            if (propertyName != nameof(CanSave))
                base.OnPropertyChanged(nameof(CanSave));
        }

        /// <summary>
        /// The types are one choice: checking one unchecks the others, and the checked one stays checked.
        /// </summary>
        private void SetDeliveryType(bool value, bool pickup, bool door)
        {
            // An uncheck leaves the flags alone, but all three are still raised so the box snaps
            // back. For example, setting IsDoor to false while it is checked keeps door selected.
            if (value)
            {
                isPickup = pickup;
                isDoor = door;
            }
            OnPropertyChanged(nameof(IsPickup));
            OnPropertyChanged(nameof(IsBranch));
            OnPropertyChanged(nameof(IsDoor));
        }

        private async void SearchStreets(string query)
        {
            // An empty query or a missing city gives null, which clears the suggestions.
            var found = string.IsNullOrEmpty(query) || City == null ? null : await streetService.GetStreets(City.Id.ToString(), searchQuery: query);
            // The results are used only if the text has not changed while waiting. A slower answer
            // to an older query cannot replace newer suggestions.
            if (query == StreetSearch)
                Streets = found;
        }

        private async void Save()
        {
            // Pickup sends an empty city id. A missing branch or street is sent as Guid.Empty.
            var recipient = new Recipient
            {
                Id = recipientId,
                Name = Name,
                Phone = Phone,
                Door = IsDoor,
                MeestCityId = IsPickup ? Guid.Empty : City.Id,
                MeestBranchId = Branch?.Id ?? Guid.Empty,
                MeestStreetId = Street?.Id ?? Guid.Empty,
                House = House,
                Flat = Flat
            };
            var sxType = IsPickup ? Constants.PickupSxType : Constants.MeestOrNpSxType;
            bool saved;
            // The loading dialog is disposed when this block ends, whether the call succeeded or
            // not.
            using (UserDialogs.Instance.Loading())
            {
                saved = recipientId == Guid.Empty
                    ? await recipientsService.CreateRecipientAsync(recipient, sxType, IsPickup)
                    : await recipientsService.UpdateRecipientAsync(recipient, sxType, IsPickup);
            }

            if (!saved)
            {
                UserDialogs.Instance.Alert("Не удалось сохранить получателя", "Ошибка", "OK");
                return;
            }

            // The page is closed before the saved recipient is broadcast to listeners.
            await Navigation.PopModalAsync();
            MessagingCenter.Send(recipient, "SavedRecipient");
        }

        #endregion METHODS
    }
}
