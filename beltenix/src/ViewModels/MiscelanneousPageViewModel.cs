/*
 * Backs a menu page of navigation commands, three external-link commands and logout. Both feature
 * flags start as false. The constructor then fetches the bonuses and contacts visibility settings
 * in the background, and each continuation updates its own flag whenever its fetch completes, in
 * either order. Logout clears stored settings, resets shared application properties, unregisters
 * push notifications and replaces the main page with the authentication page.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Plugin.FirebasePushNotification;
using Plugin.Settings;
using beltenix.Helpers;
using beltenix.Models;
using beltenix.Services;
using beltenix.Views;
using Xamarin.Forms;

namespace beltenix.ViewModels
{
    public class MiscelanneousPageViewModel : BaseViewModel
    {
        private readonly AppSettingsService appSettingsService;
        /// <summary>
        /// Resolved once at construction; DependencyService returns null when no implementation is
        /// registered, which is why the call site uses the null-conditional operator.
        /// </summary>
        private readonly IFirebaseRefresh firebaseRefresh = DependencyService.Get<IFirebaseRefresh>();

        private bool canNavigateBonuses;
        public bool CanNavigateBonuses 
            {
                get => canNavigateBonuses; 
                set => SetValue(ref canNavigateBonuses, value);
            }

        private bool canNavigateContacts;
        public bool CanNavigateContacts 
            {
                get => canNavigateContacts; 
                set => SetValue(ref canNavigateContacts, value);
            }

        public ICommand PersonalInformationNavigationCommand => new Command(PersonalInformationNavigation);
        public ICommand ManagerInformationNavigationCommand => new Command(ManagerInformationNavigation);
        public ICommand BonusesNavigationCommand => new Command(BonusesNavigation);
        public ICommand ReceiversNavigationCommand => new Command(ReceiversNavigation);
        public ICommand ContactsNavigationCommand => new Command(ContactsNavigation);
        public ICommand SavedCargosNavigationCommand => new Command(SavedCargosNavigation);


        /// <summary>
        /// Opens a fixed web address outside the app; unlike the manager page's URI commands, it
        /// has no try/catch.
        /// </summary>
        public ICommand ShowCompanyInfoCommand => new Command(()=> {
            Device.OpenUri(new Uri("http://www.carrier.example/"));
        });


        public ICommand ShowDeliveryInfoCommand => new Command(()=> {
            Device.OpenUri(new Uri("http://www.carrier.example/rules/"));
        });


        public ICommand ShowOffertCommand => new Command(()=> {
            Device.OpenUri(new Uri("http://www.carrier.example/oferta/"));
        });

        public ICommand LogoutCommand => new Command(Logout);

        public MiscelanneousPageViewModel()
        {
            CanNavigateBonuses = false;
            CanNavigateContacts = false;
            appSettingsService = new AppSettingsService();
            // If a fetch faults, reading Result throws inside the continuation and that flag stays
            // false.
            appSettingsService.GetFeatureSettings(SettingsReference.BonusesVisibilitySettings).ContinueWith(obj =>
            {
                CanNavigateBonuses = obj.Result.IsEnabled;
            });
            appSettingsService.GetFeatureSettings(SettingsReference.ContactsVisibilitySettings).ContinueWith(obj =>
            {
                CanNavigateContacts = obj.Result.IsEnabled;
            });
        }

        /// <summary>
        /// The navigation methods push a fresh page on each call and do not await the push.
        /// </summary>
        private void PersonalInformationNavigation()
        {
            Navigation.PushAsync(new ProfilePage());
        }

        private void ManagerInformationNavigation()
        {
            Navigation.PushAsync(new ManagerPageView());
        }

        private void BonusesNavigation()
        {
            Navigation.PushAsync(new BonusHistoryPage());
        }

        private void ReceiversNavigation()
        {
            Navigation.PushAsync(new RecipientsPageView());
        }

        private void ContactsNavigation()
        {
            Navigation.PushAsync(new ContactUsPage());
        }

        private void SavedCargosNavigation()
        {
            Navigation.PushAsync(new SavedCargosPageView());
        }

        private void Logout()
        {
            using (UserDialogs.Instance.Loading("Loading"))
            {
                // Removes every stored setting, including the cached "Manager" JSON, so the
                // manager page reloads from the service after the next sign-in.
                CrossSettings.Current.Clear();
                // Resets properties that other pages read: a new Connection, the refresh flag set
                // to true and the recipient list set to null.
                Application.Current.Properties["Connection"] = new Connection();
                Application.Current.Properties["NeedRefresh"] = true;
                Application.Current.Properties["RecipientList"] = null;
                // Failures in unregistering or refreshing the token are ignored, so logout still
                // reaches the page replacement.
                try
                {
                    CrossFirebasePushNotification.Current.UnregisterForPushNotifications();
                    firebaseRefresh?.UpdateToken();
                }
                catch (Exception)
                {
                }
                // Replacing MainPage discards the whole navigation stack, so back navigation
                // cannot return to signed-in pages.
                Application.Current.MainPage = new NavigationPage(new AuthPage());
            }
        }
    }
}
