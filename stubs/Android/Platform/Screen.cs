// Stand-in for the phone's window manager: the activities started, the page and dialogs shown, and whether the app still runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;

namespace Android.StandIn
{
    public static partial class Screen
    {
        internal static readonly List<Activity> Activities = new List<Activity>();

        internal static readonly List<Dialog> Dialogs = new List<Dialog>();

        public static Activity Activity => Activities.LastOrDefault();

        public static bool Closed { get; private set; }

        // The Xamarin.Forms page on top (last modal, else the main page) of the current activity.
        public static Xamarin.Forms.Page Page => Xamarin.Forms.Platform.Android.Platform.Current?.Page;

        public static bool AlertOpen => Dialogs.Any(d => !(d is ProgressDialog));

        // Starts the app anew from the given activity on a fresh main thread, reading the manifest as the phone does.
        public static void Launch(Type activityType)
        {
            MainThread.Instance?.Stop();
            Activities.Clear();
            Dialogs.Clear();
            Phone.Shown.Clear();
            Closed = false;
            Xamarin.Forms.Platform.Android.Platform.Current = null;
            using (var stream = activityType.Assembly.GetManifestResourceStream("AndroidManifest.xml"))
            {
                var manifest = XDocument.Load(stream).Root;
                Phone.PackageName = (string)manifest.Attribute("package");
                Phone.VersionName = (string)manifest.Attribute(XName.Get("versionName", "http://schemas.android.com/apk/res/android"));
            }
            MainThread.Instance = new MainThread();
            MainThread.Instance.Post(() => Start(activityType));
        }

        // Creates the activity and runs its OnCreate; one with NoHistory leaves the back stack once another starts.
        internal static void Start(Type type)
        {
            var previous = Activity;
            var activity = (Activity)Activator.CreateInstance(type);
            Activities.Add(activity);
            activity.Create(null);
            if (previous != null && previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                Activities.Remove(previous);
        }

        internal static void Finish(Activity activity)
        {
            Activities.Remove(activity);
            Dialogs.RemoveAll(d => d.Context == activity);
            if (Activities.Count == 0)
                Quit();
        }

        internal static void Quit()
        {
            Activities.Clear();
            Dialogs.Clear();
            Closed = true;
        }

        // Creates the renderers of what is shown now, as a phone does when it draws.
        public static void Render() => Xamarin.Forms.Platform.Android.Platform.Current?.Render();

        public static IEnumerable<string> DialogLines()
        {
            foreach (var dialog in Dialogs)
            {
                if (dialog is ProgressDialog)
                {
                    yield return "loading: " + dialog.Message;
                    continue;
                }
                yield return "alert: " + dialog.Title;
                if (!string.IsNullOrEmpty(dialog.Message))
                    yield return "  " + dialog.Message;
                yield return "  answers: " + string.Join(" | ", dialog.Buttons.Select(b => b.Key));
            }
        }

        // Presses the named button of the topmost dialog that has it.
        public static bool Answer(string button)
        {
            var press = Enumerable.Reverse(Dialogs).SelectMany(d => d.Buttons)
                .FirstOrDefault(b => string.Equals(b.Key, button, StringComparison.OrdinalIgnoreCase)).Value;
            press?.Invoke();
            return press != null;
        }
    }
}
