/*
 * Gets the device's current position, or null if that fails. It checks the location permission and
 * asks for it if it is not granted. With the permission granted, it also needs the plugin to
 * report geolocation as enabled and available, and the platform GPS check to pass, before it asks
 * for a fix with a 5-second timeout. Any exception, including a timed-out fix, is swallowed and
 * gives null.
 */
using System;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using SelteFen.CustomDependency;
using Xamarin.Forms;

namespace SelteFen.Utility
{
    public class LocationHelper
    {
        public static async Task<Position> LocationFinder()
        {
            Position position = null;
            var locator = CrossGeolocator.Current;
            locator.DesiredAccuracy = 50;

            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);

                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    // If the permission response has no entry for Location, the status stays as
                    // first checked. It is then not Granted, so no position is requested.
                    if (results.ContainsKey(Permission.Location))
                        status = results[Permission.Location];
                }

                if (status == PermissionStatus.Granted)
                {
                    if (!locator.IsGeolocationEnabled
                        || !locator.IsGeolocationAvailable
                        || !DependencyService.Get<ILocationHelper>().IsGPSEnable()
                    )
                        return null;

                    position = await locator.GetPositionAsync(TimeSpan.FromSeconds(5));
                }
            }
            catch (Exception)
            {
            }

            return position;
        }
    }
}
