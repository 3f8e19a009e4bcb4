/*
 * Reports the installed Android app's version name to shared code through the Xamarin.Forms
 * dependency service, reading this app's own package info from the package manager.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Widget;
using SelteFen.CustomDependency;
using SelteFen.Droid.CustomDependency;
using Xamarin.Forms;

[assembly: Dependency(typeof(ApplicationHelper))]
namespace SelteFen.Droid.CustomDependency
{
    class ApplicationHelper : IApplicationHelper
    {
        public string GetAppVersion()
        {

            var context = global::Xamarin.Forms.Forms.Context;

            // Flags 0 requests only basic package info. VersionName is the display version string,
            // not the integer version code.
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;

        }


    }
}
