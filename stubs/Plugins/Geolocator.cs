// Stand-in for Xam.Plugin.Geolocator (Plugin.Geolocator): the phone's GPS.
using System;
using System.Threading.Tasks;
using Android.StandIn;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position()
        {
        }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }

        bool IsGeolocationEnabled { get; }

        bool IsGeolocationAvailable { get; }

        Task<Position> GetPositionAsync(TimeSpan timeout);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation : IGeolocator
    {
        public double DesiredAccuracy { get; set; } = 100;

        public bool IsGeolocationEnabled => Phone.GpsEnabled;

        /// <summary>
        /// Fixed true; the plugin checks for a location provider.
        /// </summary>
        public bool IsGeolocationAvailable => true;

        // With the GPS off no fix comes, and the wait ends at the timeout with none.
        public async Task<Position> GetPositionAsync(TimeSpan timeout)
        {
            // DesiredAccuracy is ignored; the phone's set position comes back at once.
            if (Phone.GpsEnabled)
                return new Position(Phone.Latitude, Phone.Longitude);
            await Task.Delay(timeout);
            return null;
        }
    }
}
