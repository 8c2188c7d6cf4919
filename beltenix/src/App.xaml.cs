/*
 * Starts the app by picking the first page from the stored "User" setting: with none, an auth page
 * in a navigation page; otherwise a navigation page holding RootPage. Either way a Connection is
 * put in the Properties dictionary under "Connection", restored from the JSON "Connection" setting
 * when the user is logged in. It also hooks push notification events; opening a notification reads
 * an entity name and record id from its payload, loads that cargo or operation and pushes its
 * details page.
 */
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;
using Plugin.Settings;
using System;
using beltenix.Models;
using beltenix.Models.Cargos;
using beltenix.Services;
using beltenix.Views;
using Xamarin.Forms;

namespace beltenix
{
    public partial class App : Application
    {
        public static Connection Connection { get; set; }

        //Because we need to await a task when setting properties, the method needs to be run from another thread.
        public async static void SetProperties()
        {
            // Being async void, callers can't await this, so the save may still be running when
            // the method returns, and its exceptions can't be caught by the caller.
            await Current.SavePropertiesAsync();
        }

        public App()
        {
            InitializeComponent();

            //The user is not logged in.
            if (CrossSettings.Current.GetValueOrDefault("User", "", null) == "")
            {
                // No stored login, so a blank Connection is used.
                Current.Properties["Connection"] = new Connection();
                MainPage = new NavigationPage(new AuthPage())
                {
                    BackgroundColor = Color.GhostWhite,
                    BarTextColor = Color.GhostWhite,
                    BarBackgroundColor = Color.FromHex("#F9423A")
                };
            }
            //The user have already logged in.
            else
            {
                // The default value marks a missing setting, so the check below can fall back to a
                // new Connection.
                string connectionFromSettings = CrossSettings.Current.GetValueOrDefault("Connection", "NETU", null);

                try
                {
                    if (connectionFromSettings != "NETU")
                    {
                        var conn = JsonConvert.DeserializeObject<Connection>(connectionFromSettings);
                        // The deserialized value is passed to the Connection constructor rather
                        // than stored itself.
                        Current.Properties["Connection"] = new Connection(conn);
                    }
                    else
                    {
                        Current.Properties["Connection"] = new Connection();
                    }
                }
                catch (Exception)
                {
                    // Reached when the stored JSON can't be parsed or the constructor throws; if
                    // the fallback also throws, the error is swallowed and "Connection" is left
                    // unset.
                    try
                    {
                        Current.Properties["Connection"] = new Connection();
                    }
                    catch (Exception)
                    {
                    }
                }

                var navigationPage = new NavigationPage()
                {
                    Title = "Detail",
                    BarBackgroundColor = Color.FromHex("#F9423A")
                };
                // Not awaited, since a constructor can't await; the page is pushed before the
                // navigation page becomes MainPage.
                navigationPage.PushAsync(new RootPage());
                MainPage = navigationPage;
            }

            #region FireBase

            // Token refreshes and received notifications are subscribed to but do nothing.
            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
            };

            //get notifications data when it arrived
            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
            };

            //handle the press on notification event
            CrossFirebasePushNotification.Current.OnNotificationOpened += async (s, p) =>
            {
                string entityName = string.Empty;
                string recordId = string.Empty;

                //Converting data from push dictionary.
                foreach (var data in p.Data)
                {
                    // Any non-string value becomes null through "as"; if a key appears twice, the
                    // last one wins.
                    if (data.Key == "entityName")
                    {
                        entityName = data.Value as string;
                    }
                    else if (data.Key == "recordId")
                    {
                        recordId = data.Value as string;
                    }
                }

                //Analyzing entityName and opening specific details page.
                if (entityName != null)
                {
                    switch (entityName)
                    {
                        // An empty or malformed recordId opens nothing, as an unknown name does.
                        case "SxRequest" when Guid.TryParse(recordId, out var requestId):
                            // For example, entityName "SxRequest" with a valid GUID recordId loads
                            // that cargo; if the service returns null, no page opens.
                            CargoService requestService = new CargoService();
                            Cargo cargo = await requestService.GetCargoById(requestId);
                            if (cargo != null)
                            {
                                // MainPage is a NavigationPage in both startup branches, so its
                                // Navigation stack takes the pushed page.
                                await Application.Current.MainPage.Navigation.PushAsync(
                                      new DetailsPage(cargo));
                            }
                            break;
                        case "SxOperation" when Guid.TryParse(recordId, out var operationId):
                            OperationsService operationService = new OperationsService();
                            Operation operation = await operationService.GetOperationById(operationId);
                            if (operation != null)
                            {
                                await Application.Current.MainPage.Navigation.PushAsync(
                                      new OperationDetailsPage(operation));
                            }
                            break;
                        default: break;
                    }
                }
            };
            #endregion
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
