/*
 * Contract for platform services that set and read the app's current CultureInfo.
 */
using System.Globalization;
using Xamarin.Forms;

namespace SelteFen.Localization
{
    public interface ILocalize
    {
        void SetLocale(CultureInfo ci);
        CultureInfo SetCurrentCultureInfo();

        CultureInfo GetCurrentCultureInfo();

    }
}
