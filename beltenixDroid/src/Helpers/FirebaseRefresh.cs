/*
 * Implements the shared token-refresh interface on Android by re-running the Firebase push
 * plugin's initialization with the application context.
 */
using Plugin.FirebasePushNotification;
using Norvavia_Helpers = beltenix.Helpers;

namespace beltenix.Droid.Helpers
{
    public class FirebaseRefresh : Norvavia_Helpers.IFirebaseRefresh
    {
        public FirebaseRefresh()
        {
        }

        public void UpdateToken()
        {
            FirebasePushNotificationManager.Initialize(Android.App.Application.Context, true, true, true);
        }
    }
}
