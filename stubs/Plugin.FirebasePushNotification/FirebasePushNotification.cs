// Stands in for Plugin.FirebasePushNotification: a local push service with a token, its three events and
// register/unregister; the phone stand-in raises the notification events. No network.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification.Abstractions
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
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

    public interface IFirebasePushNotification
    {
        string Token { get; }
        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
        Task RegisterForPushNotifications();
        void UnregisterForPushNotifications();
    }
}

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; } = new FirebasePushNotificationManager();
    }

    public class FirebasePushNotificationManager : IFirebasePushNotification
    {
        public string Token { get; private set; }

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        /// <summary>
        /// Starts the service; resetToken drops the current token, autoRegistration registers (a new token).
        /// </summary>
        public static void Initialize(object context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            if (resetToken)
                CrossFirebasePushNotification.Current.UnregisterForPushNotifications();
            if (autoRegistration)
                CrossFirebasePushNotification.Current.RegisterForPushNotifications();
        }

        public Task RegisterForPushNotifications()
        {
            if (string.IsNullOrEmpty(Token))
            {
                Token = Guid.NewGuid().ToString("N");
                OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(Token));
            }
            return Task.CompletedTask;
        }

        public void UnregisterForPushNotifications()
        {
            Token = null;
        }

        public void RefreshToken()
        {
            Initialize(null, true);
        }

        public void ReceiveNotification(IDictionary<string, object> data)
        {
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }

        public void OpenNotification(IDictionary<string, object> data)
        {
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data));
        }
    }
}
