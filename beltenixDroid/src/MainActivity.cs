using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using beltenix.Droid.Helpers;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;

namespace beltenix.Droid
{
    /// <summary>
    /// Started by SplashActivity with SingleTop; a tapped notification reopens it through OnNewIntent.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Rg.Plugins.Popup.Popup.Init(this);
            UserDialogs.Init(this);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // After Forms, as their READMEs ask: the tab view's carousel and the pull-to-refresh layout.
            CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();
            Refractored.XamForms.PullToRefresh.Droid.PullToRefreshLayoutRenderer.Init();
            // Loads the assembly whose effect shows Xam.Plugin.PopupMenu (its Android sample calls it too).
            Xam.Plugin.Droid.PopupEffect.Init();

            DependencyService.Register<DownloadService>();
            DependencyService.Register<FirebaseRefresh>();
            DependencyService.Register<ReadHtmlService>();

            LoadApplication(new App());
            FirebasePushNotificationManager.ProcessIntent(this, Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            FirebasePushNotificationManager.ProcessIntent(this, intent);
        }
    }
}
