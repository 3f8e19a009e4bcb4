// Stand-in for the phone's own facts (display, locale, network, switches, permission answers, manifest): plain values tests and the Device set.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.StandIn
{
    public static partial class Phone
    {
        public static int WidthPixels { get; set; } = 1080;

        public static int HeightPixels { get; set; } = 1920;

        public static float Density { get; set; } = 3;

        public static string Locale { get; set; } = "en_US";

        public static string NetworkOperatorName { get; set; } = "Stand-in Mobile";

        public static string DeviceId { get; set; } = "356938035643809";

        public static string MacAddress { get; set; } = "02:00:00:00:00:00";

        public static bool GpsEnabled { get; set; } = true;

        public static bool CameraGranted { get; set; } = true;

        public static bool LocationGranted { get; set; } = true;

        public static string DataDir { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".seltefen-phone");

        public static string PackageName { get; set; }

        public static string VersionName { get; set; }

        public static double Latitude { get; set; } = 41.0082;

        public static double Longitude { get; set; } = 28.9784;

        public static List<string> Shown { get; } = new List<string>();

        // Where the camera's sights go: the scanner shown, if any.
        public static Action<string> Camera { get; set; }

        public static bool IsGranted(string permission)
        {
            // Any permission that neither ends in CAMERA nor contains LOCATION counts as granted
            // here, whereas Android answers each permission by what the user allowed.
            if (permission.EndsWith("CAMERA"))
                return CameraGranted;
            return permission.Contains("LOCATION") ? LocationGranted : true;
        }
    }
}
