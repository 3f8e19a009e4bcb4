// Stand-in for ZXing.Net.Mobile (and its Forms part): the scanner page reads what the phone's camera sees.
using System;
using Android.StandIn;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool TryHarder { get; set; }

        public bool TryInverted { get; set; }

        public bool AutoRotate { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    // Scans while shown: each sight of the camera is reported while IsScanning.
    public class ZXingScannerPage : ContentPage
    {
        public ZXingScannerPage() : this(new MobileBarcodeScanningOptions())
        {
        }

        public ZXingScannerPage(MobileBarcodeScanningOptions options)
        {
            Options = options;
        }

        public MobileBarcodeScanningOptions Options { get; }

        public bool IsScanning { get; set; }

        public event ScanResultDelegate OnScanResult;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
            Phone.Camera = Sees;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            if (Phone.Camera == (Action<string>)Sees)
                Phone.Camera = null;
            base.OnDisappearing();
        }

        void Sees(string text)
        {
            if (IsScanning)
                OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.CODE_128));
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}

namespace ZXing.Net.Mobile.Android
{
    // The stand-in scanner asks for no permission of its own, so no answer is waited for.
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
