// Stand-in for the Mono.Android system services the head asks for (telephony, Wi-Fi, location), Android.Net.Uri, Android.Provider.Settings and Android.Util.DisplayMetrics: each reads the phone's facts.
using Android.Content;
using Android.StandIn;

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object
    {
        readonly string uriString;

        Uri(string uriString)
        {
            this.uriString = uriString;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uriString;
    }
}

namespace Android.Net.Wifi
{
    public partial class WifiManager : Java.Lang.Object
    {
        public WifiInfo ConnectionInfo => new WifiInfo();
    }

    public partial class WifiInfo : Java.Lang.Object
    {
        /// <summary>
        /// Gives the phone's own address. Android from version 6 on gives apps a fixed placeholder
        /// address instead.
        /// </summary>
        public string MacAddress => Phone.MacAddress;
    }
}

namespace Android.Telephony
{
    public enum PhoneType
    {
        None = 0,
        Gsm = 1
    }

    public partial class TelephonyManager : Java.Lang.Object
    {
        public string NetworkOperatorName => Phone.NetworkOperatorName;

        /// <summary>
        /// No permission is checked here. Android throws a SecurityException when READ_PHONE_STATE
        /// is not granted.
        /// </summary>
        public string DeviceId => Phone.DeviceId;

        public PhoneType PhoneType => PhoneType.Gsm;

        public static TelephonyManager FromContext(Context context) => (TelephonyManager)context.GetSystemService(Context.TelephonyService);
    }
}

namespace Android.Locations
{
    public partial class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        // The phone's only location provider is its GPS.
        public bool IsProviderEnabled(string provider) => provider == GpsProvider && Phone.GpsEnabled;
    }
}

namespace Android.Provider
{
    public partial class Settings : Java.Lang.Object
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Util
{
    public partial class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels => Phone.WidthPixels;

        public int HeightPixels => Phone.HeightPixels;

        public float Density => Phone.Density;
    }
}
