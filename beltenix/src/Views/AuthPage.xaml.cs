/*
 * Runs the sign-in screen. It logs in with the login and password fields through
 * AuthorizationService. On success it registers a Firebase push token, records the login date and
 * swaps itself for RootPage in the navigation stack. Sign-up and password recovery taps push their
 * own pages. Whether to navigate is read back from the Connection object kept in
 * Application.Current.Properties. The hardware back button is blocked while done is false.
 */
using System;
using Acr.UserDialogs;
using beltenix.Models;
using beltenix.Services;
using Xamarin.Forms;
using beltenix.ViewModels;
using Xamarin.Forms.Xaml;
using Plugin.Settings;
using Plugin.FirebasePushNotification;

namespace beltenix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthPage : ContentPage
    {
        public delegate void AuthorizedStateHandler();

        public event AuthorizedStateHandler OnAuthorized;

        private bool done;

        private readonly AuthorizationService authorizationService;

        /// <summary>
        /// The setter raises a property change so bound XAML elements update when Loading changes.
        /// </summary>
        public bool Loading { get => loading; set { loading = value; OnPropertyChanged(nameof(Loading)); } }
        private bool loading;

        public AuthPage()
        {
            InitializeComponent();          
            authorizationService = new AuthorizationService();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        void OnSignUpTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SignUpPage(), true);
        }

        public AuthPage(AuthPageViewModel vm)
        {

        }

        async void SignIn(object sender, EventArgs e)
        {
           // SignInAsync catches its own exceptions, so this async void handler does not let a
           // sign-in failure escape.
           await  SignInAsync();
        }

        /// <summary>
        /// Runs the whole sign-in inside one busy dialog; the outer catch turns a thrown login or
        /// navigation error into an error message.
        /// </summary>
        async System.Threading.Tasks.Task SignInAsync()
        {
            try
            {
                // The using block closes the busy dialog when the block exits, whether it finishes
                // normally or throws.
                using (UserDialogs.Instance.Loading("Loading"))
                {
                    var data = await authorizationService.LoginAsync(txtlogin.Text, txtpass.Text);
                    if (!data) 
                    {
                        UserDialogs.Instance.Alert("Неверный логин или пароль!", "Ошибка", "OK");
                    }
                    // Success is judged from the shared Connection's UserId, not from the
                    // LoginAsync result, so a failed login still proceeds here if UserId was set
                    // earlier; a missing "Connection" entry throws and is reported below.
                    if ((Application.Current.Properties["Connection"] as Connection).UserId != "")
                    {
                        (Application.Current.Properties["Connection"] as Connection).IsLogged = true;

                        // Failures in push registration, token upload or the login-date update are
                        // swallowed, so a signed-in user still reaches RootPage.
                        try
                        {
                            var notificationToken = new PushNotificationToken();

                            await CrossFirebasePushNotification.Current.RegisterForPushNotifications();
                            notificationToken.NotificationToken = CrossFirebasePushNotification.Current.Token;

                            // The token is uploaded only when Firebase returned a non-empty one;
                            // the login-date update runs either way.
                            if (!string.IsNullOrEmpty(notificationToken.NotificationToken))
                            {
                                notificationToken.ServiceId = "YOUR_SERVICE_ID";
                                // The user id comes from the saved "User" setting and is empty if
                                // that setting was never stored.
                                notificationToken.UserId = CrossSettings.Current.GetValueOrDefault("User", String.Empty);
                                await authorizationService.SendPushNotificationTokenAsync(notificationToken);
                            }

                            await authorizationService.UpdateLoginDateAsync();
                        }
                         catch(Exception)
                        {
                        }
                        var rootPage = new RootPage();
                        // RootPage is inserted below this page and this page is then popped, so
                        // back navigation cannot return to the login screen.
                        Navigation.InsertPageBefore(rootPage, this);
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception)
            {
                UserDialogs.Instance.Alert("Произошла ошибка!", "Ошибка", "OK");
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // While done is false, returning true consumes the back press and the page stays open.
            if (done) return base.OnBackButtonPressed();

            return true;
        }

        void Button_OnPressed(object sender, EventArgs e)
        {

        }

        void OnPasswordRecovery(object sender, EventArgs e)
        {
            Navigation.PushAsync(new PasswordRecoveryView());
        }
    }
}
