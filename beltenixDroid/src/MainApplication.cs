using System;
using Android.App;
using Android.Runtime;
using Plugin.FirebasePushNotification;

namespace beltenix.Droid
{
    /// <summary>
    /// Starts the push plugin before any activity, so App's subscriptions find it ready.
    /// </summary>
    [Application]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            FirebasePushNotificationManager.Initialize(this, false);
        }
    }
}
