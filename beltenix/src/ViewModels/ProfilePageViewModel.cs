/*
 * Loads the current user's profile when the page appears and exposes the name, code, birth date
 * and three pairs of tariff values for binding. Only the birth date is editable. Picking a date
 * enables saving, and Save sends the date with the stored contact id and then turns saving off.
 * contactId is set only by a successful load, so Save depends on OnAppearing having finished
 * first. If the load fails, the birth date falls back to the current time and the other fields
 * keep their previous values.
 */
using System;
using Acr.UserDialogs;
using System.Windows.Input;
using Xamarin.Forms;
using beltenix.Services;

namespace beltenix.ViewModels
{
    public class ProfilePageViewModel : BaseViewModel
    {
        private readonly UserProfileService userProfileService;
        private string contactId;
        public ProfilePageViewModel()
        {
            userProfileService = new UserProfileService();
        }

        /// <summary>
        /// A successful load overwrites every field and clears CanSave, so reappearing drops any
        /// date that was picked but not saved.
        /// </summary>
        public override async void OnAppearing()
        {
            using (UserDialogs.Instance.Loading())
            {
                try
                {
                    var user = await userProfileService.GetUserInformationAsync();
                    // Kept as a string for Save only; it is never shown in the view.
                    contactId = user.ContactId.ToString();
                    UserFullName = user.Name;
                    UserCode = user.Code;
                    BirthDay = user.DateBirth;
                    TrainTarifAmount = user.MeestTarifTrain.SxNotDanger;
                    TrainTarifInsurance = user.MeestTarifTrain.SxInsurance;
                    SeaTarifAmount = user.MeestTarifSea.SxNotDanger;
                    SeaTarifInsurance = user.MeestTarifSea.SxInsurance;
                    PlaneTarifAmount = user.MeestTarif.SxNotDanger;
                    PlaneTarifInsurance = user.MeestTarif.SxInsurance;
                    CanSave = false;
                }
                catch (Exception)
                {
                    // Any failure in the load or the field mapping lands here. Only BirthDay is
                    // set, to the current date and time, so the picker and Save always have a
                    // value, and CanSave is left as it was.
                    BirthDay = DateTime.Now;
                }
            }
        }

        #region COMMANDS

        public ICommand NavigateBackCommand
        {
            get
            {
                return new Command(() =>
                {
                    // The returned task is not awaited; the command returns at once.
                    Navigation.PopAsync();
                });
            }
        }

        public ICommand DateSelectedCommand => new Command(DateSelected);
        public ICommand SaveCommand => new Command(Save);

        #endregion --COMMANDS
        #region PROPERTIES 

        public bool CanSave
        {
            get => canSave;
            set => SetValue(ref canSave, value);
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value has not
        /// changed.
        /// </summary>
        public DateTime? BirthDay
        {
            get => birthDay;
            set
            {
                birthDay = value;
                OnPropertyChanged();
            }
        }

        public string UserFullName
        {
            get => userFullName;
            set => SetValue(ref userFullName, value);
        }

        public string UserCode
        {
            get => userCode;
            set => SetValue(ref userCode, value);
        }

        public decimal SeaTarifAmount
        {
            get => seaTarifAmount;
            set => SetValue(ref seaTarifAmount, value);
        }

        public decimal SeaTarifInsurance
        {
            get => seaTarifInsurance;
            set => SetValue(ref seaTarifInsurance, value);
        }
        public decimal TrainTarifAmount
        {
            get => trainTarifAmount;
            set => SetValue(ref trainTarifAmount, value);
        }

        public decimal TrainTarifInsurance
        {
            get => trainTarifInsurance;
            set => SetValue(ref trainTarifInsurance, value);
        }
        public decimal PlaneTarifAmount
        {
            get => planeTarifAmount;
            set => SetValue(ref planeTarifAmount, value);
        }

        public decimal PlaneTarifInsurance
        {
            get => planeTarifInsurance;
            set => SetValue(ref planeTarifInsurance, value);
        }

        bool canSave;
        DateTime? birthDay;
        string userFullName;
        string userCode;
        decimal seaTarifAmount;
        decimal seaTarifInsurance;
        decimal trainTarifAmount;
        decimal trainTarifInsurance;
        decimal planeTarifAmount;
        decimal planeTarifInsurance;
        #endregion

        #region METHODS                   
        /// <summary>
        /// Reads BirthDay.Value, so BirthDay must hold a value. Both paths of OnAppearing set one.
        /// CanSave is cleared only after the save call has returned.
        /// </summary>
        private async void Save()
        {
            using (UserDialogs.Instance.Loading())
            {
                await userProfileService.SaveUserBirthDate(BirthDay.Value, contactId);
                CanSave = false;
            }
        }

        /// <summary>
        /// Only enables saving; the selected date itself arrives through the BirthDay binding.
        /// </summary>
        private void DateSelected()
        {
            CanSave = true;
        }
        #endregion METHODS
    }
}
