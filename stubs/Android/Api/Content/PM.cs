// Stand-in for Android.Content.PM (Mono.Android): the package manager's answers about this app and the phone's apps.
using System;
using System.Collections.Generic;
using Android.Provider;
using Android.StandIn;

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
    }

    public partial class PackageManager : Java.Lang.Object
    {
        // The phone's own apps: the dialler and the location settings screen.
        static readonly string[] ActivityActions = { Intent.ActionDial, Settings.ActionLocationSourceSettings };

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only this app's own package is known here; Android would also return the info of any
            // other installed package.
            if (packageName != Phone.PackageName)
                throw new NameNotFoundException();
            return new PackageInfo { PackageName = packageName, VersionName = Phone.VersionName };
        }

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            var list = new List<ResolveInfo>();
            if (Array.IndexOf(ActivityActions, intent.Action) >= 0)
                list.Add(new ResolveInfo());
            return list;
        }

        public IList<ResolveInfo> QueryIntentServices(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();

        public partial class NameNotFoundException : Exception
        {
        }
    }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }
    }

    public partial class ResolveInfo : Java.Lang.Object
    {
    }
}
