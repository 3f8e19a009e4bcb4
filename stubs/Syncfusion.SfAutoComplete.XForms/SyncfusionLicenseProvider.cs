// Stand-in for Syncfusion.Licensing.SyncfusionLicenseProvider: keeps the licence key the app registers; it makes none.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static string LicenseKey { get; private set; }

        public static void RegisterLicense(string licenseKey)
        {
            LicenseKey = licenseKey;
        }
    }
}
