// Stands in for Plugin.FirebasePushNotification: a local push service with a token, its three events and
// register/unregister; the phone stand-in raises the notification events. No network.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification.Abstractions
{
    /// <summary>
    /// These args carry no token in this stub, unlike the plugin's args, which hold the new token;
    /// handlers can read it from the manager's Token property.
    /// </summary>
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : FirebasePushNotificationDataEventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data) : base(data)
        {
        }
    }
}

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; } = new FirebasePushNotificationManager();
    }

    public class FirebasePushNotificationManager
    {
        public string Token { get; private set; }

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        /// <summary>
        /// Starts the service and registers; resetToken drops the current token first, so a new one is made.
        /// </summary>
        public static void Initialize(object context, bool resetToken)
        {
            if (resetToken)
                CrossFirebasePushNotification.Current.UnregisterForPushNotifications();
            CrossFirebasePushNotification.Current.RegisterForPushNotifications();
        }

        public Task RegisterForPushNotifications()
        {
            if (string.IsNullOrEmpty(Token))
            {
                // The token is a local random GUID in 32 hex digits, not one issued by Firebase.
                Token = Guid.NewGuid().ToString("N");
                OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs());
            }
            return Task.CompletedTask;
        }

        public void UnregisterForPushNotifications()
        {
            Token = null;
        }

        public void OpenNotification(IDictionary<string, object> data)
        {
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data));
        }
    }
}
