/*
 * Holds app-wide state in static members of Constraints and provides static helpers in Functions
 * for dates, passwords, currency and login images. The members are shared by every caller,
 * including the session, order lists, device sizes, language and flags. Some helpers read this
 * state, so it must be assigned first. GetLoginBackgroundImageiOS depends on DeviceHeightPixel,
 * and DateTimeToStringConverter depends on Language. The other helpers are pure functions of their
 * arguments, and they throw on input that does not have the shape they expect. SessionInfo and
 * DeviceHelper are plain property holders.
 */
using System;

using Xamarin.Forms;
using SelteFen.Models;
using System.Collections.Generic;
using SelteFen.Resources;
using Xamarin.Forms.Xaml;

namespace SelteFen.Utility
{
    /// <summary>
    /// Every member except reserveinfo_str is static, so a value written by one page is seen by
    /// every other page until it is overwritten.
    /// </summary>
    public class Constraints
    {
        public static SessionInfo Session { get; set; }
        public static string OneSignalPlayerID;
        public static List<SaleOrderDetails> SaleOrderModel { get; set; }
        public static List<ConsignOrderDetail> ConsignOrderDetail{ get; set; }
        public static List<ReturnOrderDetail> ReturnOrderDetail { get; set; }
        public static BoxView BoxSeperator { get; set; }
        public static StackLayout StkBasket { get; set; }
        public static string BaseServiceEndpoint;
        /// <summary>
        /// The two logical sizes are used for layout, and the date views size themselves to three
        /// quarters of them. The pixel sizes are kept separately because the iOS login image is
        /// chosen by exact pixel height.
        /// </summary>
        public static double DeviceWidth;
        public static double DeviceHeight;
        public static double DeviceWidthPixel;
        public static double DeviceHeightPixel;
        public static string Language;
        public static bool Timer { get; set; }
        public static bool GPSTimer { get; set; }
        public static DateTime SleepTime { get; set; }
        public static int SleepSeconds { get; set; }
        public static double LastTime { get; set; }
        public static string LoginBackgroundImage;
        public static bool PageFlag { get; set; }
        public static bool BackPressFlag { get; set; }
        public static string ApplicationVersion;



        public static bool GPSFlag { get; set; }
        public static bool LoginRotateFlag { get; set; }

        /// <summary>
        /// Holds one flag per survey step, indexed 0-6 by SurveyPage1-7.
        /// </summary>
        public static bool[] SurveyNextFlag = new bool[7];

        /// <summary>
        /// Only the iOS branch depends on screen size. Android and every other platform get the
        /// same image name.
        /// </summary>
        public static string GetLoginBackGroundImage()
        {
            string filename = "";
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    filename = GetLoginBackgroundImageiOS();
                    break;
                case Device.Android:
                    filename = "login.png";
                    break;

                default:
                    filename = "login.png";
                    break;
            }
            return filename;
        }

        public static string GetLoginBackgroundImageiOS()
        {

            if (Constraints.DeviceHeightPixel == 480)
            {
                return "login320x480.jpg";
            }
            else if (Constraints.DeviceHeightPixel == 960)
            {
                return "login640x960@2x.jpg";
            }
            else if (Constraints.DeviceHeightPixel == 1136)
            {
                return "login640x1136@2x.jpg";
            }
            else if (Constraints.DeviceHeightPixel == 1334)
            {
                return "login750x1334@2x.jpg";
            }
            else if (Constraints.DeviceHeightPixel == 1704)
            {
                return "login960x1704@3x.jpg";
            }
            else if (Constraints.DeviceHeightPixel == 1920)
            {
                return "login1080x1920@3x.png";
            }
            else if (Constraints.DeviceHeightPixel == 2208)
            {
                return "login2208x1242@3x.png";
            }  
            else if (Constraints.DeviceHeightPixel == 2436)
            {
                return "login1125x2436@3x.jpg";
            }
            else
            {
                // This fallback is also returned when DeviceHeightPixel is still 0 because it has
                // not been assigned.
                return "login640x1136@2x.jpg";
            }
        }

        /// <summary>
        /// This is an instance field, unlike the rest of the class, so it can only be reached
        /// through a Constraints object. It is a JSON-shaped text of key and value pairs separated
        /// by tabs, with 22 numbered placeholders {0} to {21} in the value positions.
        /// </summary>
        public string reserveinfo_str = "{\"Availability of new voice product هل يتوفر خط التعبئه الجديد ? - QUAVERIA\":\t\"{0}\",\n\"Availability of new voice product هل يتوفر خط التعبئه الجديد ? - Ooredoo\":\t\"{1}\",\n\"Availability of new voice product هل يتوفر خط التعبئه الجديد ? - Zain\":\t\"{2}\",\n\"Price of new voice product كم سعر خط التعبئه الجديد ? - QUAVERIA\":\t\"{3}\",\n\"Price of new voice product كم سعر خط التعبئه الجديد ? - Ooredoo\":\t\"{4}\",\n\"Price of new voice product كم سعر خط التعبئه الجديد ? - Zain\":\t\"{5}\",\n\"Availability of new Data product هل يتوفر خط الانترنت الجديد ? - QUAVERIA\":\t\"{6}\",\n\"Availability of new Data product هل يتوفر خط الانترنت الجديد ? - Ooredoo\":\t\"{7}\",\n\"Availability of new Data product هل يتوفر خط الانترنت الجديد ? - Zain\":\t\"{8}\",\n\"Price of new Data product كم سعر خط الانترنت الجديد ? - QUAVERIA\":\t\"{9}\",\n\"Price of new Data product كم سعر خط الانترنت الجديد ? - Ooredoo\":\t\"{10}\",\n\"Price of new Data product كم سعر خط الانترنت الجديد ? - Zain\":\t\"{11}\",\n\"Availability of New Xtra product هل يتوفر خط إكسترا الجديد ? - QUAVERIA\":\t\"{12}\",\n\"Availability of New Xtra product هل يتوفر خط إكسترا الجديد ? - Ooredoo\":\t\"{13}\",\n\"Availability of New Xtra product هل يتوفر خط إكسترا الجديد ? - Zain\":\t\"{14}\",\n\"Price of New Xtra product كم سعر خط إكسترا الجديد ? - QUAVERIA\":\t\"{15}\",\n\"Price of New Xtra product كم سعر خط إكسترا الجديد ? - Ooredoo\":\t\"{16}\",\n\"Price of New Xtra product كم سعر خط إكسترا الجديد ? - Zain\":\t\"{17}\",\n\"BTL Availability هل تتوفر المنشورات الأعلانية ? - QUAVERIA\":\t\"{18}\",\n\"BTL Availability هل تتوفر المنشورات الأعلانية ? - Ooredoo\":\t\"{19}\",\n\"BTL Availability هل تتوفر المنشورات الأعلانية ? - Zain\":\t\"{20}\",\n\"Note ملاحظات ? - QUAVERIA\":\t\"{21}\"}";



    }

    /// <summary>
    /// These are the credentials and device codes held in Constraints.Session for the current user.
    /// </summary>
    public class SessionInfo
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string DealerCode { get; set; }
        public string TerminalCode { get; set; }
        public string TerminalSerialNumber { get; set; }
        public string DistributorCode { get; set; }
    }

    /// <summary>
    /// These are integer screen sizes, kept separate from the double sizes on Constraints.
    /// </summary>
    public class DeviceHelper
    {
        public Int32 ScreenWidth
        {
            get;
            set;
        }
        public Int32 ScreenHeight
        {
            get;
            set;
        }
        public Int32 ScreenWidthPixel
        {
            get;
            set;
        }
        public Int32 ScreenHeightPixel
        {
            get;
            set;
        }

    }

    public static class Functions
    {
        public enum SessionEnum
        {
            Continue,
            AskLogout,
            Logout
        }


        /// <summary>
        /// Returns true when today is later than LastDate at the first field that differs upward,
        /// checked in the order year, then month, then day. For example, with the same year and
        /// month, a stored day of 10 and today's day of 11 gives true. Equal dates give false.
        /// </summary>
        public static bool DayDifference(string LastDate)
        {
            bool Difference = false;
            DateTime now = DateTime.Now;

            // LastDate must be at least 10 characters, with the year at index 0 to 3, the month at
            // 5 to 6 and the day at 8 to 9. Shorter input throws ArgumentOutOfRangeException and
            // non-digits throw FormatException.
            if (now.Year > Convert.ToInt32(LastDate.Substring(0, 4)))
            {
                Difference = true;
            }
            else if (now.Month > Convert.ToInt32(LastDate.Substring(5, 2)))
            {
                Difference = true;
            }
            else if (now.Day > Convert.ToInt32(LastDate.Substring(8, 2)))
            {
                Difference = true;
            }

            return Difference;

        }

        /// <summary>
        /// The values are distinct powers of two, so they combine with | into one value.
        /// </summary>
        public enum PasswordFailure
        {
            None = 0,
            SpecialChar = 0x01,
            Numeric = 0x02,
            UpperCase = 0x04,
            LowerCase = 0x08
        }

        /// <summary>
        /// A bit is set when that character class is present, not when it is missing. For example,
        /// "Ab1" returns UpperCase | LowerCase | Numeric, which is 0x0E, and an empty string
        /// returns None.
        /// </summary>
        public static PasswordFailure PasswordFailureRet(string Password)
        {
            PasswordFailure info = PasswordFailure.None;
            // The hyphen is last in the character class, so it matches literally instead of
            // forming a range.
            bool specialCharFlag = System.Text.RegularExpressions.Regex.IsMatch(Password, @"[!@#$%^&*()_+=\[{\]};:<>|./?,-]");
            bool NumericFlag = System.Text.RegularExpressions.Regex.IsMatch(Password, "\\d");
            bool UpperFlag = System.Text.RegularExpressions.Regex.IsMatch(Password, "[A-Z]");
            bool LowerFlag = System.Text.RegularExpressions.Regex.IsMatch(Password, "[a-z]");

            if (specialCharFlag)
                info |= PasswordFailure.SpecialChar;
            if (NumericFlag)
                info |= PasswordFailure.Numeric;
            if (UpperFlag)
                info |= PasswordFailure.UpperCase;
            if (LowerFlag)
                info |= PasswordFailure.LowerCase;

            return info;
        }

        /// <summary>
        /// Always returns en-US, whatever Constraints.Language holds.
        /// </summary>
        public static string LanguageCode()
        {
            return "en-US";
        }

        public static string DateTimeToStringConverter(DateTime Time, bool dateOnly = false)
        {

            string timeString = "";

            // Only the exact string "Arabic" selects the hand-built format. Any other value uses
            // the current culture.
            if (Constraints.Language == "Arabic")
            {
                if (dateOnly == true)
                {
                    timeString = Time.Year.ToString() + "-" + Time.Month.ToString().PadLeft(2, '0') + "-" + Time.Day.ToString().PadLeft(2, '0');
                }
                else
                {
                    // Month and day are padded but hour, minute and second are not, so 9:05:07
                    // becomes "9:5:7".
                    timeString = Time.Year.ToString() + "/" + Time.Month.ToString().PadLeft(2, '0') + "/" + Time.Day.ToString().PadLeft(2, '0') + " " + Time.Hour.ToString() + ":" + Time.Minute.ToString() + ":" + Time.Second.ToString();
                }

            }
            else
            {
                if (dateOnly == true)
                {
                    timeString = Time.ToString("yyyy-MM-dd");
                }
                else
                {
                    // The output of the parameterless ToString depends on the device's current
                    // culture.
                    timeString = Time.ToString();
                }
            }
            return timeString;
        }

        /// <summary>
        /// The fraction is padded to at least three digits. For example, "12.5" becomes "12.500
        /// KWD" and "12" becomes "12.000 KWD". A longer fraction is kept, so "1.2345" becomes
        /// "1.2345 KWD", and input with two dots takes the else branch.
        /// </summary>
        public static string CurrencyFormat(string Amount)
        {
            string AmountFormat = "";
            string[] SplitAmount = Amount.Split('.');
            if (SplitAmount.Length == 2)
            {
                string strSecond = SplitAmount[1].PadRight(3, '0') + " KWD";
                AmountFormat = SplitAmount[0] + "." + strSecond;
            }
            else
            {
                AmountFormat = Amount + ".000 KWD";
            }
            return AmountFormat;
        }

        public static DateTime Convert_From_Hijri_To_Gregorian(string hijri)
        {
            // Parsing with the ar-SA DateTimeFormat reads the digits in that culture's calendar,
            // and the returned DateTime is Gregorian. The input must match MM/dd/yyyy exactly.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("ar-SA");

            return DateTime.ParseExact(hijri, "MM/dd/yyyy", ci.DateTimeFormat, System.Globalization.DateTimeStyles.AllowInnerWhite);
        }

        public static DateTime Convert_From_Gregorian_To_HijriConvert(string gregorian)
        {
            // This parses a day-first en-US string and returns the parsed DateTime as it is. Input
            // that does not match dd/MM/yyyy throws FormatException.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");

            return DateTime.ParseExact(gregorian, "dd/MM/yyyy", ci.DateTimeFormat, System.Globalization.DateTimeStyles.AllowInnerWhite);
        }


    }
}
