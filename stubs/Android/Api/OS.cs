// Stand-in for Android.OS.Build (Mono.Android): the Android version the phone runs.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        P = 28,
        Q = 29
    }

    public partial class Build : Java.Lang.Object
    {
        public partial class VERSION : Java.Lang.Object
        {
            public static string Release => "9";

            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}
