/*
 * Lets shared code check whether the GPS provider is switched on and, if it is not, open the
 * system location settings screen so the user can enable it.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Views;
using SelteFen.CustomDependency;
using SelteFen.Droid.CustomDependency;
using SelteFen.Utility;
using Xamarin.Forms;
using AlertDialog = Android.App.AlertDialog;
using SelteFen.CustomControls;
using Acr.UserDialogs;
using System.Net.Http;
using SelteFen.Localization;

[assembly: Dependency(typeof(LocationDependency))]

namespace SelteFen.Droid.CustomDependency

{
    class LocationDependency : ILocationHelper
    {
        public bool IsGPSEnable()
        {
            bool isGpsEnable = true;
            var locationManager = (LocationManager)global::Xamarin.Forms.Forms.Context.GetSystemService(Context.LocationService);
            // Only the GPS provider is checked, so this reports false even when network-based
            // location is on.
            if (!locationManager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                isGpsEnable = false;
            }
            return isGpsEnable;
        }
        public void OpenGPS()
        {
            Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);

            // Starts the settings screen and returns at once, without waiting for the user's
            // choice.
            global::Xamarin.Forms.Forms.Context.StartActivity(intent);
        }

    }
}
