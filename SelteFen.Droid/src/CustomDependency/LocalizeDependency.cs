/*
 * Maps locales to .NET cultures for the shared localization code. GetCurrentCultureInfo reads the
 * Android default locale. SetCurrentCultureInfo ignores the device and picks a culture from the
 * stored "Language" setting, recording the chosen language name in Constraints.Language. SetLocale
 * then applies a culture to the current thread's formatting and UI resource lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading;
using Android.Locations;
using Android.Runtime;
using Java.Util;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using SelteFen.Localization;
using SelteFen.CustomControls;
using SelteFen.Droid.CustomDependency;
using SelteFen.Utility;
using Xamarin.Forms;

[assembly: Dependency(typeof(LocalizeDependency))]
namespace SelteFen.Droid.CustomDependency
{
    public class LocalizeDependency : ILocalize
    {

        public System.Globalization.CultureInfo GetCurrentCultureInfo()
        {

            var androidLocale = Java.Util.Locale.Default;
            var netLanguage = androidLocale.ToString(); // For example "en_US".
            // An empty value or one shorter than three characters falls back to en_US before
            // conversion.
            if (string.IsNullOrEmpty(netLanguage) || netLanguage.Length < 3)
            {
                netLanguage = "en_US";
            }
            // .NET culture names use a hyphen, so "en_US" becomes "en-US". Only language and
            // country are kept: a script or variant suffix, as in "zh_CN_#Hans", names no culture.
            var netLocale = string.Join("-", netLanguage.Split('_').Take(2).Where(part => part.Length > 0));
            
            return new System.Globalization.CultureInfo(netLocale);
        }

        public CultureInfo SetCurrentCultureInfo()
        {

            string androidLocale = "en_US";
            Constraints.Language = "English";
            string netLanguage = "English";
            // A missing or empty setting keeps the English default. Only the exact value "Arabic"
            // switches to ar-SA, so a stored "French" still yields en-US, with
            // Constraints.Language left as "English".
            if (!string.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault<string>("Language", null)))
            {
                netLanguage = CrossSettings.Current.GetValueOrDefault<string>("Language", null);
            }

            if (netLanguage == "Arabic") { androidLocale = "ar_SA"; Constraints.Language = "Arabic"; }

            var netLocale = androidLocale.Replace("_", "-");
            return new CultureInfo(netLocale);
        }

        public void SetLocale(CultureInfo ci)
        {

            // Only the calling thread is changed; other threads keep their own cultures.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
