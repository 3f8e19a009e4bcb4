/*
 * Exposes device details to shared code through the dependency service: the network operator name,
 * the telephony device id and the Wi-Fi MAC address, each read from an Android system service,
 * plus the screen size in pixels and in density-independent units. The three string lookups catch
 * any exception and return an empty string instead, so callers must treat "" as unknown.
 */
using Android.Content.Res;
using Android.OS;
using SelteFen;
using SelteFen.CustomDependency;
using SelteFen.Droid.CustomDependency;
using SelteFen.Utility;
using Xamarin.Forms;
[assembly: Dependency(typeof(DeviceDependency))]

namespace SelteFen.Droid.CustomDependency
{
    class DeviceDependency : IDeviceHelper
    {
        public string GetServiceProvider()
        {
            string name = "";

            try
            {
                var context = Xamarin.Forms.Forms.Context;

                var telMgr = (Android.Telephony.TelephonyManager)context.GetSystemService(Android.Content.Context.TelephonyService);

                // Any exception while getting the service or reading the property is caught below,
                // so name stays empty.
                name = telMgr.NetworkOperatorName;
            }
            catch { }
            return name;
        }
        public string GetImei()
        {
            string imei = "";

            try
            {

                var context = Xamarin.Forms.Forms.Context;

                var telMgr = (Android.Telephony.TelephonyManager)context.GetSystemService(Android.Content.Context.TelephonyService);
                imei = telMgr.DeviceId;
            }

            catch { }

            return imei;
        }
        public string GetMac()
        {
            string mac = "";

            try
            {
                // Get WiFi and collect Mac address information


                var context = Xamarin.Forms.Forms.Context;

                Android.Net.Wifi.WifiManager wifiManager = (Android.Net.Wifi.WifiManager)context.GetSystemService(Android.Content.Context.WifiService);
                Android.Net.Wifi.WifiInfo wifiInfo = wifiManager.ConnectionInfo;
                // An exception anywhere in the service, connection-info or address chain leaves
                // mac as the empty string.
                mac = wifiInfo.MacAddress;
            }
            catch
            {

            }
            return mac;


        }

        /// <summary>
        /// Both raw pixel and dp sizes are returned so callers can lay out in either unit. The dp
        /// values are truncated by ConvertPixelsToDp.
        /// </summary>
        public DeviceHelper GetDevice()
        {
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            var widthInDp = ConvertPixelsToDp(metrics.WidthPixels);
            var heightInDp = ConvertPixelsToDp(metrics.HeightPixels);

            DeviceHelper deviceHelper = new DeviceHelper
            {
                ScreenHeight = heightInDp,
                ScreenWidth = widthInDp,
                ScreenWidthPixel = metrics.WidthPixels,
                ScreenHeightPixel = metrics.HeightPixels
            };

            return deviceHelper;
        }
        private int ConvertPixelsToDp(int pixelValue)
        {
            // Divides by the display density and truncates. For example, 1080 px at density 2.625
            // gives 411.43, stored as 411 dp.
            return (int)(pixelValue / Android.Content.Res.Resources.System.DisplayMetrics.Density);
        }

    }
}
