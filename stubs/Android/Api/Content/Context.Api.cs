// Stand-in for the Android.Content.Context members (Mono.Android) the head calls: system services, package manager, resources, theme attributes.
using Android.Content.PM;
using Android.Content.Res;
using Android.Locations;
using Android.Net.Wifi;
using Android.StandIn;
using Android.Telephony;

namespace Android.Content
{
    public partial class Context
    {
        public const string LocationService = "location";
        public const string TelephonyService = "phone";
        public const string WifiService = "wifi";

        public PackageManager PackageManager => new PackageManager();

        public string PackageName => Phone.PackageName;

        public Resources Resources => new Resources();

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LocationService:
                    return new LocationManager();
                case TelephonyService:
                    return new TelephonyManager();
                case WifiService:
                    return new WifiManager();
                default:
                    return null;
            }
        }

        // The stand-in theme sets no attribute, so each lookup gives its default.
        public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray();
    }
}
