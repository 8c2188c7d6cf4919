/*
 * Launcher activity that plays a Lottie animation in portrait. When the animation first repeats,
 * it starts MainActivity, passes on any extras it was launched with, and then finishes itself.
 * NoHistory keeps the splash screen out of the back stack.
 */
using Android.App;
using Android.Content;
using Com.Airbnb.Lottie;

namespace beltenix.Droid
{
    [Activity(Theme = "@style/MainTheme.Splash", MainLauncher = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, NoHistory = true)]
    public class SplashActivity : Activity, Android.Animation.Animator.IAnimatorListener
    {
        /// <summary>
        /// Stops MainActivity from being started more than once, because the repeat callback fires
        /// on every loop.
        /// </summary>
        private bool isStarted = false;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Winter);
            FindViewById<LottieAnimationView>(Resource.Id.animaiton_view).AddAnimatorListener(this);
        }

        public void OnAnimationCancel(Android.Animation.Animator animation)
        {
        }

        public void OnAnimationEnd(Android.Animation.Animator animation)
        {
        }

        public void OnAnimationRepeat(Android.Animation.Animator animation)
        {
            if (!isStarted)
            {
                isStarted = true;
                var intent = new Intent(Android.App.Application.Context, typeof(MainActivity));
                // Forwarding the launch extras lets MainActivity see the data this activity was
                // started with.
                if (Intent.Extras != null)
                {
                    intent.PutExtras(Intent.Extras);
                }
                intent.SetFlags(ActivityFlags.SingleTop);
                StartActivity(intent);
                Finish();
            }
        }

        public void OnAnimationStart(Android.Animation.Animator animation)
        {
        }
    }
}
