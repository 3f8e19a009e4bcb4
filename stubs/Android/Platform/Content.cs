// Stand-in for Android.Content (Mono.Android): Context, Intent, DialogClickEventArgs and the Content.PM enums.
using System;
using Android.StandIn;

namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
        // Activities of other apps (dialler, settings) are only shown on the screen.
        public virtual void StartActivity(Intent intent)
        {
            Phone.Shown.Add(intent.Data == null ? intent.Action : intent.Action + " " + intent.Data);
        }

        public virtual void StartActivity(Type type)
        {
            MainThread.Instance.Post(() => Screen.Start(type));
        }
    }

    public partial class Intent : Java.Lang.Object
    {
        public const string ActionDial = "android.intent.action.DIAL";

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }

        public Android.Net.Uri Data { get; }
    }

    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}
