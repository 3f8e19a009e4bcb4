/*
 * Static UI helpers that show or hide the loading overlay, cut strings to 10 characters and parse
 * numbers without regard to the device's culture.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SelteFen.Resources;

namespace SelteFen.Utility
{
    public class UIHelper
    {
        public static async Task SetLoading(bool isLoading = true, string title = "")
        {
            if (string.IsNullOrEmpty(title))
                title = AppResources.LoadingMessage;

            if (!isLoading)
                UserDialogs.Instance.HideLoading();
            else
            {
                UserDialogs.Instance.ShowLoading(title, MaskType.Gradient);
                // The returned task finishes only half a second after the overlay is shown, so
                // code that awaits it waits that long.
                await Task.Delay(500);
            }
        }

        private async Task Delay(int milliseconds)
        {
            await Task.Delay(milliseconds);
        }

        /// <summary>
        /// Keeps at most the first 10 characters, so "ABCDEFGHIJKL" becomes "ABCDEFGHIJ". A null
        /// value throws when its Length is read.
        /// </summary>
        public static string SetSubString(string value)
        {
            if (value.Length > 10)
            { 
                return value.Substring(0, 10);
            }
            else
            return value;
        }

        /// <summary>
        /// With the invariant culture, "3.5" parses as 3.5 even on devices whose locale uses a
        /// comma as the decimal separator. Text that is not a number throws FormatException.
        /// </summary>
        public static double ToDouble(string parseValue)
        {
            return double.Parse(parseValue, System.Globalization.CultureInfo.InvariantCulture);
            
        }
    }
   }
