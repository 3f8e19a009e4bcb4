/*
 * Opens the phone dialer with a number filled in, after first checking that the device can handle
 * the dial intent. If the check fails, nothing happens.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using SelteFen.CustomDependency;
using SelteFen.Droid.CustomDependency;
using Xamarin.Forms;

[assembly: Dependency(typeof(PhoneDialer))]
namespace SelteFen.Droid.CustomDependency
{
    public class PhoneDialer : IDialer
    {
        public void Dial(string number)
        {
            var context = Forms.Context;
            
            // ActionDial only fills the number into the dialer; the user still places the call.
            var uri = Android.Net.Uri.Parse("tel:" + number);

            var intent = new Intent(Intent.ActionDial, uri);

            if (IsIntentAvailable(context, intent))
            {
                context.StartActivity(intent);
            }
        }


        public static bool IsIntentAvailable(Context context, Intent intent)
        {
            var packageManager = context.PackageManager;

            var list = packageManager.QueryIntentServices(intent, 0)
                          .Union(packageManager.QueryIntentActivities(intent, 0));

            if (list.Any())
                return true;

            // With no matching service or activity, the device still counts as able to dial when
            // its telephony reports a phone type other than None.
            var manager = TelephonyManager.FromContext(context);
            return manager.PhoneType != PhoneType.None;
        }

    }
}
