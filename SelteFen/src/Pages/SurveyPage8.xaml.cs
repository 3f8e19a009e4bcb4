/*
 * Final page of a multi-page survey, where the user types free-text notes and then submits every
 * answer. The constructor takes the survey model, sizes controls from the device dimensions and
 * mirrors the layout for Arabic. OnAppearing puts any saved notes back in the editor.
 * OnEditorChanged filters and caps the typed text. After confirmation, OnNextTapped saves the
 * notes, has CreateReserveInfo fill a JSON template from the model's pages, and posts it with the
 * session credentials to the SetDealerActivity service. The reply decides whether the app moves to
 * the main page or the login page, or stays here.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelteFen.Models;
using SelteFen.Utility;
using SelteFen.Provider;
using SelteFen.CustomControls;
using System.Text.RegularExpressions;
using SelteFen.Resources;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyPage8 : ContentPage
    {
        /// <summary>
        /// The constructor replaces this default with the model it is given, and every later read
        /// and write here goes through that model.
        /// </summary>
        Survey _surveyModel = new Survey();
        /// <summary>
        /// JSON object template with 22 keys and placeholders {0} to {21}, filled by
        /// CreateReserveInfo. Because each token includes its closing brace, "{1}" cannot match
        /// inside "{10}" to "{19}", so the order of the replacements does not matter.
        /// </summary>
        string reserveinfo_str = @"{""Availability of new voice product هل يتوفر خط التعبئه الجديد ? - VIVA"":""{0}"", ""Availability of new voice product هل يتوفر خط التعبئه الجديد ? - Ooredoo"":""{1}"", ""Availability of new voice product هل يتوفر خط التعبئه الجديد ? - Zain"":""{2}"", ""Price of new voice product كم سعر خط التعبئه الجديد ? - VIVA"":""{3}"", ""Price of new voice product كم سعر خط التعبئه الجديد ? - Ooredoo"":""{4}"", ""Price of new voice product كم سعر خط التعبئه الجديد ? - Zain"":""{5}"", ""Availability of new Data product هل يتوفر خط الانترنت الجديد ? - VIVA"":""{6}"", ""Availability of new Data product هل يتوفر خط الانترنت الجديد ? - Ooredoo"":""{7}"", ""Availability of new Data product هل يتوفر خط الانترنت الجديد ? - Zain"":""{8}"", ""Price of new Data product كم سعر خط الانترنت الجديد ? - VIVA"":""{9}"", ""Price of new Data product كم سعر خط الانترنت الجديد ? - Ooredoo"":""{10}"", ""Price of new Data product كم سعر خط الانترنت الجديد ? - Zain"":""{11}"", ""Availability of New Xtra product هل يتوفر خط إكسترا الجديد ? - VIVA"":""{12}"", ""Availability of New Xtra product هل يتوفر خط إكسترا الجديد ? - Ooredoo"":""{13}"", ""Availability of New Xtra product هل يتوفر خط إكسترا الجديد ? - Zain"":""{14}"", ""Price of New Xtra product كم سعر خط إكسترا الجديد ? - VIVA"":""{15}"", ""Price of New Xtra product كم سعر خط إكسترا الجديد ? - Ooredoo"":""{16}"", ""Price of New Xtra product كم سعر خط إكسترا الجديد ? - Zain"":""{17}"", ""BTL Availability هل تتوفر المنشورات الأعلانية ? - VIVA"":""{18}"", ""BTL Availability هل تتوفر المنشورات الأعلانية ? - Ooredoo"":""{19}"", ""BTL Availability هل تتوفر المنشورات الأعلانية ? - Zain"":""{20}"", ""Note ملاحظات ? - VIVA"":""{21}""}";

        public SurveyPage8(Survey SurveyModel)
        {
            InitializeComponent();
            this._surveyModel = SurveyModel;
            // Spacing is a fraction of the screen size. For example, a device width of 360 gives
            // side padding of 24 on each side.
            stkMain.Padding = new Thickness(Constraints.DeviceWidth / 15, 0, Constraints.DeviceWidth / 15, 0);
            stkHeader.Padding = new Thickness(0, Constraints.DeviceHeight / 20, 0, Constraints.DeviceHeight / 10);
            stkSurvey.Padding = new Thickness(0, 0, 0, Constraints.DeviceHeight / 10);
            frameEditor.HeightRequest = (Constraints.DeviceHeight * 8) / 14;
            // The divisor 15.5 keeps the result fractional. For example, a device height of 640
            // gives square icons of about 41.3 units.
            imgNext.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgNext.WidthRequest = Constraints.DeviceHeight / 15.5;
            imgBack.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgBack.WidthRequest = Constraints.DeviceHeight / 15.5;
            // Rotating the page 180 degrees about Y mirrors it right-to-left. The header, the
            // editor and the next icon get a second rotation that cancels the mirror, so their
            // content reads normally, while the back icon stays mirrored. The rotations are
            // animations and are not awaited.
            if (Constraints.Language == "Arabic")
            {
                this.RotateYTo(180);
                this.stkHeader.RotateYTo(180);
                this.editorCenter.RotateYTo(180);
                imgNext.RotateYTo(180);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!string.IsNullOrEmpty(_surveyModel.Notes))//Restore notes when coming back to this page
            {
                editorCenter.Text = _surveyModel.Notes;
            }
        }

        async void OnBackTapped(object sender, EventArgs args)//Navigates back to SurveyPage7
        {
            // This pops back to SurveyPage7, which still holds its answers in the shared Survey
            // instance.
            await Navigation.PopModalAsync();
        }

        async void OnNextTapped(object sender, EventArgs args)//Despite being OnNextTapped this sends the survey data to backend & reverts back to MainPage as it is the final page of our survey
        {
            // DisplayAlert returns true only for the accept button. Declining leaves the page as
            // it was and shows no loading indicator.
            if (await DisplayAlert(AppResources.warningInfo, AppResources.warningSurvey, AppResources.warningAccept, AppResources.warningDecline))
            {
                await UIHelper.SetLoading(true, "");

                // Newlines become spaces so the notes stay on one line inside the JSON string
                // value. Empty text clears any earlier Notes.
                _surveyModel.Notes = (editorCenter.Text ?? "").Replace('\n', ' ');

                try
                {
                    // The type argument is the response model that the reply is read into.
                    var serviceManager = new ServiceManager<SetDealerActivityResponseModel>();
                    // CreateReserveInfo returns an empty string if filling the template throws. In
                    // that case the request is still sent, with an empty ReserveInfo.
                    var reserveInfoStr = CreateReserveInfo();

                    // Location and TraceNo are sent as zero. TrackId is a fresh GUID on each
                    // submission, and the merchant chosen in the survey is sent as
                    // OwnerDealerCode.
                    var setDealerActivityRequestModel = new SetDealerActivityRequestModel()
                    {
                        DealerCode = Constraints.Session.DealerCode,
                        DistributorCode = Constraints.Session.DistributorCode,
                        LanguageCode = Functions.LanguageCode(),
                        Latitude = 0,
                        Longitude = 0,
                        Password = Constraints.Session.Password,
                        ReserveInfo = reserveInfoStr,
                        TerminalCode = Constraints.Session.TerminalCode,
                        TerminalSerialNumber = Constraints.Session.TerminalSerialNumber,
                        TraceNo = 0,
                        TrackId = Guid.NewGuid(),
                        TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now, false),
                        Username = Constraints.Session.Username,
                        OperationCode = "985",
                        OwnerDealerCode = _surveyModel.SurveyMerchant
                    };

                    // A null result is treated as no reply from the service and leads to the
                    // connection warning below.
                    var result = await serviceManager.Post<SetDealerActivityRequestModel>("SetDealerActivity", setDealerActivityRequestModel, Constraints.BaseServiceEndpoint);
                    if (result != null)
                    {
                        // Status 0 means success. The server's message is shown, then the root
                        // page is replaced, which discards the modal survey pages.
                        if (result.Status == 0)
                        {
                            await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
                            Application.Current.MainPage = new MasterPage(new MainPage());
                        }
                        else
                        {
                            // This code shows a localized out-of-area message instead of the
                            // server's text.
                            if (result.ResponseCode == "DLR0094")
                            {
                                await DisplayAlert(AppResources.warningInfo, AppResources.warningOutofArea, AppResources.warningOk);
                            }
                            else
                            {
                                await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
                            }

                            // These response codes send the user to a new login root after the
                            // message. Any other failure keeps the user on this page so the survey
                            // can be resubmitted.
                            if (result.ResponseCode == "USR0001" || result.ResponseCode == "USR0006" || result.ResponseCode == "USR0008" || result.ResponseCode == "USR0009" || result.ResponseCode == "USR0010")
                            {
                                Application.Current.MainPage = new NavigationPage(new LoginPage());
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
                    }
                }
                catch (Exception)
                {
                    // Any exception while building the request or handling the reply ends up here
                    // with a generic message. The loading indicator is still cleared afterwards.
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
                }
                // Runs on every confirmed path, including after the root page has been replaced.
                await UIHelper.SetLoading(false, "");
            }
        }

        /// <summary>
        /// Builds the ReserveInfo payload by filling the template from the shared survey model. It
        /// returns an empty string when any step throws.
        /// </summary>
        private string CreateReserveInfo()
        {
            string reserveInfo = "";

            try
            {
                // Each placeholder is filled by a literal string replace, not String.Format,
                // because the template's own JSON braces would make String.Format throw; typed
                // text is escaped for the JSON string it lands in. Pages 0,
                // 2, 4 and 6 supply Y/N availability, pages 1, 3 and 5 supply prices, and item 0,
                // 1 and 2 follow the VIVA, Ooredoo, Zain order of the keys. The survey must
                // therefore have at least seven pages of three items each, or the indexer throws.
                var filledReserveInfo = reserveinfo_str.Replace("{0}", BooleanToStringConverter(_surveyModel.Pages[0].Items[0].Availability)).
                                                         Replace("{1}", BooleanToStringConverter(_surveyModel.Pages[0].Items[1].Availability)).
                                                         Replace("{2}", BooleanToStringConverter(_surveyModel.Pages[0].Items[2].Availability)).
                                                         Replace("{3}", String.IsNullOrEmpty(_surveyModel.Pages[1].Items[0].Price) ? "" : JsonText(_surveyModel.Pages[1].Items[0].Price)).
                                                         Replace("{4}", String.IsNullOrEmpty(_surveyModel.Pages[1].Items[1].Price) ? "" : JsonText(_surveyModel.Pages[1].Items[1].Price)).
                                                         Replace("{5}", String.IsNullOrEmpty(_surveyModel.Pages[1].Items[2].Price) ? "" : JsonText(_surveyModel.Pages[1].Items[2].Price)).
                                                         Replace("{6}", BooleanToStringConverter(_surveyModel.Pages[2].Items[0].Availability)).
                                                         Replace("{7}", BooleanToStringConverter(_surveyModel.Pages[2].Items[1].Availability)).
                                                         Replace("{8}", BooleanToStringConverter(_surveyModel.Pages[2].Items[2].Availability)).
                                                         Replace("{9}", String.IsNullOrEmpty(_surveyModel.Pages[3].Items[0].Price) ? "" : JsonText(_surveyModel.Pages[3].Items[0].Price)).
                                                         Replace("{10}", String.IsNullOrEmpty(_surveyModel.Pages[3].Items[1].Price) ? "" : JsonText(_surveyModel.Pages[3].Items[1].Price)).
                                                         Replace("{11}", String.IsNullOrEmpty(_surveyModel.Pages[3].Items[2].Price) ? "" : JsonText(_surveyModel.Pages[3].Items[2].Price)).
                                                         Replace("{12}", BooleanToStringConverter(_surveyModel.Pages[4].Items[0].Availability)).
                                                         Replace("{13}", BooleanToStringConverter(_surveyModel.Pages[4].Items[1].Availability)).
                                                         Replace("{14}", BooleanToStringConverter(_surveyModel.Pages[4].Items[2].Availability)).
                                                         Replace("{15}", String.IsNullOrEmpty(_surveyModel.Pages[5].Items[0].Price) ? "" : JsonText(_surveyModel.Pages[5].Items[0].Price)).
                                                         Replace("{16}", String.IsNullOrEmpty(_surveyModel.Pages[5].Items[1].Price) ? "" : JsonText(_surveyModel.Pages[5].Items[1].Price)).
                                                         Replace("{17}", String.IsNullOrEmpty(_surveyModel.Pages[5].Items[2].Price) ? "" : JsonText(_surveyModel.Pages[5].Items[2].Price)).
                                                         Replace("{18}", BooleanToStringConverter(_surveyModel.Pages[6].Items[0].Availability)).
                                                         Replace("{19}", BooleanToStringConverter(_surveyModel.Pages[6].Items[1].Availability)).
                                                         Replace("{20}", BooleanToStringConverter(_surveyModel.Pages[6].Items[2].Availability)).
                                                         Replace("{21}", String.IsNullOrEmpty(_surveyModel.Notes) ? "" : JsonText(_surveyModel.Notes));
                // The template's keys survive every replacement, so the filled string is never
                // empty and this check always passes.
                if (!string.IsNullOrEmpty(filledReserveInfo))
                {
                    reserveInfo = filledReserveInfo;
                }
            }
            catch (Exception)
            {


            }
            return reserveInfo;
        }

        /// <summary>
        /// Escapes typed text for a slot of the template, which sits inside a JSON string value, so
        /// a quote or backslash in it stays part of the value.
        /// </summary>
        private string JsonText(string text)
        {
            // JsonConvert.ToString returns the text as a quoted JSON string literal, and the
            // Substring drops the outer quotes. For example, He said "hi" becomes "He said
            // \"hi\"", which is then trimmed to He said \"hi\". Callers pass only non-empty text.
            string quoted = Newtonsoft.Json.JsonConvert.ToString(text);
            return quoted.Substring(1, quoted.Length - 2);
        }

        /// <summary>
        /// Availability answers are sent as "Y" or "N", never as true or false.
        /// </summary>
        private string BooleanToStringConverter(bool val)
        {
            string yesNo = "";
            if (val == true)
            {
                yesNo = "Y";
            }
            else
            {
                yesNo = "N";
            }
            return yesNo;
        }

        /// <summary>
        /// Setting editor.Text inside this handler raises TextChanged again. The second pass
        /// finds nothing left to strip and nothing over the limit, so the value settles.
        /// </summary>
        async void OnEditorChanged(object sender, TextChangedEventArgs e)
        {
            // The cast relies on this handler being attached only to the custom editor.
            var editor = sender as CustomEditor;

            // Arabic mode strips common emoji ranges but keeps Arabic letters. Any language value
            // other than Arabic or English leaves the text unfiltered.
            if (Constraints.Language == "Arabic")
            {
                var val = Regex.Replace(editor.Text, @"\uD83C[\uDF00-\uDFFF]|\uD83D[\uDC00-\uDEFF]|[\u2600-\u26FF]", "");//remove emoji
                // Length is counted in UTF-16 units after filtering. For example, 1005 remaining
                // characters trigger the alert and keep the first 1000.
                if (val.Length > 1000)
                {
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningCharLimit, AppResources.warningOk);
                    val = val.Substring(0, 1000);
                }
                // Writing the text back even when nothing was removed makes the editor always hold
                // the filtered value.
                editor.Text = val;
            }

            if (Constraints.Language == "English")
            {
                // English mode removes every run of non-ASCII characters, including Arabic script
                // and emoji.
                var val = Regex.Replace(editor.Text, @"[^\u0000-\u007F]+", "");//remove all special(non - English) chars
                if (val.Length > 1000)
                {
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningCharLimit, AppResources.warningOk);
                    val = val.Substring(0, 1000);
                }
                // The same write-back as in the Arabic branch, after ASCII filtering and the
                // 1000-character cap.
                editor.Text = val;
            }
        }
    }
}
