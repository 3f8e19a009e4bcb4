// Stand-in for the Android platform services of Xamarin.Forms: main thread, timers, URIs, device info and system resources.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    partial class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !MainThread.Instance.IsCurrent;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here; Android reports the theme from the system's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Instance.Post(action);

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                default: return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is ignored, so cancelling never stops the download.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The stand-in phone keeps no isolated storage.");

        /// <summary>
        /// The URI is only recorded in Phone.Shown; Android would start an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Phone.Shown.Add(uri.ToString());

        // Each tick runs on the main thread that started the timer, and stops with it.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var thread = MainThread.Instance;
            void Tick()
            {
                if (callback())
                    thread.Post(Tick, interval, true);
            }
            thread.Post(Tick, interval, true);
        }

        public void QuitApplication() => Screen.Quit();

        // Native views draw nothing, so they take no room.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    // Animations finish at once, as on a phone with animations switched off.
    partial class AndroidTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    partial class AndroidDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Phone.WidthPixels, Phone.HeightPixels);

        public override Size ScaledScreenSize => new Size(Phone.WidthPixels / Phone.Density, Phone.HeightPixels / Phone.Density);

        public override double ScalingFactor => Phone.Density;
    }

    partial class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
