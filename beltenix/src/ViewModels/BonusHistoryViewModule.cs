/*
 * When the page appears, the user's profile is loaded behind a loading dialog and fills the bonus
 * total and percent. The code then either fetches the bonus history or marks the page Inactive.
 * BonusDisplayCondition selects the page state: Empty when there is no user or no bonuses,
 * NotEmpty when there are items, Inactive before activation. LoadBonuses is shared by appearing,
 * pull-to-refresh and a successful activation, so all three set the list and state the same way.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using beltenix.Models;
using beltenix.Services;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    /// <summary>
    /// Backs BonusHistoryPage: the user's bonus total and percent, then the history once the bonuses
    /// are activated, or the activation while they are not.
    /// </summary>
    public class BonusHistoryViewModule : BaseViewModel
    {
        private readonly UserProfileService userProfileService = new UserProfileService();
        private readonly BonusHistoryService bonusHistoryService = new BonusHistoryService();

        private decimal totalBonus;
        public decimal TotalBonus
        {
            get => totalBonus;
            set => SetValue(ref totalBonus, value);
        }

        private string currentPercent;
        public string CurrentPercent
        {
            get => currentPercent;
            set => SetValue(ref currentPercent, value);
        }

        /// <summary>
        /// Empty, Inactive or NotEmpty: the StateCondition the page shows.
        /// </summary>
        private string bonusDisplayCondition;
        public string BonusDisplayCondition
        {
            get => bonusDisplayCondition;
            set => SetValue(ref bonusDisplayCondition, value);
        }

        private List<Bonus> bonusList;
        public List<Bonus> BonusList
        {
            get => bonusList;
            set => SetValue(ref bonusList, value);
        }

        private bool isListRefreshing;
        public bool IsListRefreshing
        {
            get => isListRefreshing;
            set => SetValue(ref isListRefreshing, value);
        }

        /// <summary>
        /// Each of these properties builds a new Command every time it is read.
        /// </summary>
        public ICommand OpenBonusUriCommand => new Command(() => Device.OpenUri(new Uri("http://www.carrier.example/rules/")));
        public ICommand ActivateBonusesCommand => new Command(ActivateBonuses);
        public ICommand RefreshUserBonusesCommand => new Command(async () =>
        {
            // The refresh flag is set before the load and cleared after it, so the list's refresh
            // indicator lasts for the whole request.
            IsListRefreshing = true;
            await LoadBonuses();
            IsListRefreshing = false;
        });

        public override async void OnAppearing()
        {
            using (UserDialogs.Instance.Loading())
            {
                var user = await userProfileService.GetUserInformationAsync();
                if (user == null)
                {
                    // Without a profile, the Empty state shows and the total and percent keep
                    // whatever values they held before.
                    BonusDisplayCondition = "Empty";
                    return;
                }

                TotalBonus = user.BonusAmount;
                // PercentLP is shown followed by a percent sign, so 5 becomes "5%".
                CurrentPercent = $"{user.PercentLP}%";
                if (user.BonusesActivated)
                {
                    await LoadBonuses();
                }
                else
                {
                    BonusDisplayCondition = "Inactive";
                }
            }
        }

        private async Task LoadBonuses()
        {
            BonusList = await bonusHistoryService.GetBonuses();
            // BonusList.Count is read directly, so GetBonuses has to return a list rather than
            // null; an empty list gives Empty.
            BonusDisplayCondition = BonusList.Count == 0 ? "Empty" : "NotEmpty";
        }

        /// <summary>
        /// The loading dialog covers both the activation and the history reload. On failure only an
        /// alert appears, and the page state is left as it was.
        /// </summary>
        private async void ActivateBonuses()
        {
            using (UserDialogs.Instance.Loading())
            {
                if (await userProfileService.ActivateBonusesAsync())
                {
                    await LoadBonuses();
                }
                else
                {
                    UserDialogs.Instance.Alert("Не удалось активировать бонусы", "Ошибка", "OK");
                }
            }
        }
    }
}
