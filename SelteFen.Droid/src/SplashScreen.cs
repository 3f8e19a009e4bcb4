/*
 * Launcher activity that starts MainActivity at once. NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace SelteFen.Droid
{
    [Activity(Label = "Salesman", Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(MainActivity));
        }
    }
}
