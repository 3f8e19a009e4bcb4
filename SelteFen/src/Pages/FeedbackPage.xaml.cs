/*
 * Runs a feedback form that sends a comment about a chosen merchant. The constructor sizes the
 * controls from the device dimensions and fills an autocomplete with merchant names read from
 * cached settings. Picking a name looks the name up again in that cache and stores the matching
 * dealer code in _merchant. Submitting requires that code and a non-empty comment, then posts them
 * with the session credentials and navigates or alerts based on the reply. Editor changes strip
 * characters by language and cap the text at 1000 characters.
 */
using Newtonsoft.Json;
using System;
using System.Text.RegularExpressions;
using SelteFen.Models;
using SelteFen.Provider;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackPage : ContentPage
    {
        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Dealer code of the selected merchant, empty until a picked name matches a cached
        /// merchant; submit refuses to post while it is empty. A later selection with no match
        /// leaves the earlier code in place.
        /// </summary>
        string _merchant = "";
        ServiceManager<FeedbackResponseModel> manager = new ServiceManager<FeedbackResponseModel>();
        public FeedbackPage()
        {

            this.InitializeComponent();
            var _merchantNamesList = new System.Collections.Generic.List<string>();
            editorCenter.Keyboard = Keyboard.Text;
            // Side padding scales with screen width, for example a width of 360 gives 360 * 1.7 /
            // 9.5 ≈ 64.4 on each side.
            stkTop.Padding = new Thickness((Constraints.DeviceWidth * 1.7) / 9.5, 10, (Constraints.DeviceWidth * 1.7) / 9.5, 10);
            stkCenter.Padding = new Thickness(Constraints.DeviceWidth / 19, 10, Constraints.DeviceWidth / 19, 0);
            // Heights are fractions of screen height, for example 640 gives a picker of 640 * 0.8
            // / 15 ≈ 34.1 and an editor frame of 640 * 8 / 14 ≈ 365.7.
            picker.HeightRequest = Constraints.DeviceHeight * 0.8 / 15;
            frameEditor.HeightRequest = Constraints.DeviceHeight * 8.0 / 14;
            imageEnd.HeightRequest = Constraints.DeviceHeight / 15.5;
            imageEnd.WidthRequest = Constraints.DeviceWidth / 3;
            // The merchant list comes from the JSON cached in settings under "Merchants"; with none
            // cached it is empty. Only DealerName is offered for search, and the code is looked up
            // again on selection.
            var _merchantlist = JsonConvert.DeserializeObject<System.Collections.Generic.List<Merchant>>(Plugin.Settings.CrossSettings.Current.GetValueOrDefault("Merchants", "")) ?? new System.Collections.Generic.List<Merchant>();
            foreach (var merchant in _merchantlist)
            {
                _merchantNamesList.Add(merchant.DealerName);
            }

            picker.DataSource = _merchantNamesList;
            picker.SuggestionMode = Syncfusion.SfAutoComplete.XForms.SuggestionMode.StartsWith;
            picker.ShowSuggestionsOnFocus = true;
            picker.TextSize = 12;
            picker.DropDownTextSize = 9;
            // For Arabic the layout is mirrored by rotating views 180 degrees around the Y axis.
            // The returned animation tasks are discarded so the constructor does not wait on them.
            if (Constraints.Language == "Arabic")
            {
                _ = lblComment.RotateYTo(180);
                _ = editorCenter.RotateYTo(180);
                _ = imageEnd.RotateYTo(180);
                lblComment.HorizontalTextAlignment = TextAlignment.End;
                _ = stkTop.RotateYTo(180);
                imageEnd.Source = "submitArabic.png";
            }
            UIHelper.SetLoading(false,"");
        }

        void OnPickerSelectedValue(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs args)
        {
            // A cleared selection gives a null name, which FindMerchantId resolves to null, so
            // _merchant keeps its value.
            var MerchantDealerName = picker.SelectedValue?.ToString();
            var MerchantDealerCode = FindMerchantId(MerchantDealerName);
            if (!string.IsNullOrEmpty(MerchantDealerCode))
            {
                _merchant = MerchantDealerCode;
            }
        }
        async void OnSubmitTapped(object sender, EventArgs args)
        {
            imageEnd.InputTransparent = true;
            await UIHelper.SetLoading(true,"");
            try
            {
                if (!string.IsNullOrEmpty(_merchant) &&
                                    !string.IsNullOrEmpty(editorCenter.Text))
                {
                    var request = new FeedbackRequestModel();
                    request.DealerCode = Constraints.Session.DealerCode;
                    request.DistributorCode = Constraints.Session.DistributorCode;
                    request.LanguageCode = Functions.LanguageCode();
                    request.Latitude = 0;
                    request.Longitude = 0;
                    request.Password = Constraints.Session.Password;
                    request.ReserveInfo = "";
                    request.TerminalCode = Constraints.Session.TerminalCode;
                    request.TerminalSerialNumber = Constraints.Session.TerminalSerialNumber;
                    request.TraceNo = 0;
                    request.TrackId = Guid.NewGuid();
                    request.TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now);
                    request.Username = Constraints.Session.Username;

                    request.OwnerDealerCode = _merchant;
                    request.Comment = editorCenter.Text;
                    // A null result is treated as a connection failure in the else branch below.
                    var result = await manager.Post("Feedback", request, Constraints.BaseServiceEndpoint);
                    if (result != null)
                    {
                        // Status 0 shows the success alert and replaces the whole page stack with
                        // the main page. Any other status shows the server's message.
                        if (result.Status == 0)
                        {
                            await DisplayAlert(AppResources.warningInfo, AppResources.warningFeedback, AppResources.warningOk);
                            Application.Current.MainPage = new MasterPage(new MainPage());
                        }
                        else
                        {
                            await UIHelper.SetLoading(false,"");
                            await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
                            // Only these listed response codes send the user back to a fresh login
                            // page; other failures stay on this page.
                            if (result.ResponseCode == "USR0001" ||
                                result.ResponseCode == "USR0006" ||
                                result.ResponseCode == "USR0008" ||
                                result.ResponseCode == "USR0009" ||
                                result.ResponseCode == "USR0010")
                            {
                                Application.Current.MainPage = new NavigationPage(new LoginPage());
                            }
                        }
                    }
                    else
                    {
                        await UIHelper.SetLoading(false,"");
                        await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
                    }
                }
                else
                {
                    await UIHelper.SetLoading(false,"");
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningMissingField, AppResources.warningOk);
                }
            }
            catch (Exception)
            {
                // Any exception from building or posting the request ends in a generic alert, and
                // execution continues so the submit image is re-enabled.
                await UIHelper.SetLoading(false,"");
                await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
            }
            imageEnd.InputTransparent = false;
        }
        string FindMerchantId(string MerchantName)
        {
            string DealerCode = "";
            // Reads the cache again rather than reusing the constructor's list. A missing or empty
            // value yields null.
            var merchantsJson = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("Merchants", null);
            if (!string.IsNullOrEmpty(merchantsJson))
            {
                var merchantList = JsonConvert.DeserializeObject<System.Collections.Generic.List<Merchant>>(merchantsJson);
                // JSON text "null" deserializes to a null list, which is returned directly.
                if (merchantList==null)
                {
                    return null;
                }

                try
                {
                    // Find returns the first merchant with an exactly equal name, so duplicate
                    // names resolve to the first one. With no match it returns null, and reading
                    // DealerCode then throws, which the catch turns into a null result.
                    DealerCode = merchantList.Find(x => x.DealerName == MerchantName).DealerCode;

                }
                catch (Exception)
                {

                    DealerCode = null;
                }
                
            }
            else
            {
                DealerCode = null;
            }
            return DealerCode;

        }

        /// <summary>
        /// Filters the comment text on each change. Arabic mode removes two surrogate-pair ranges
        /// and the U+2600–U+26FF symbol block. English mode removes every non-ASCII character.
        /// Other languages are left untouched.
        /// </summary>
        async void OnEditorChanged(object sender, TextChangedEventArgs e)
        {
            var editor = sender as CustomControls.CustomEditor;
            if (Constraints.Language == "Arabic")
            {
                var valArabic = Regex.Replace(editor.Text, @"\uD83C[\uDF00-\uDFFF]|\uD83D[\uDC00-\uDEFF]|[\u2600-\u26FF]", "");
                // For example 1005 characters after filtering triggers the alert and keeps the
                // first 1000.
                if (valArabic.Length > 1000)
                {
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningCharLimit, AppResources.warningOk);

                    valArabic = valArabic.Substring(0, 1000);
                }
                // Writing the filtered text back can raise this handler again, but that pass finds
                // nothing left to strip or cut.
                editor.Text = valArabic;
            }
            else if (Constraints.Language == "English")
            {
                var valEnglish = Regex.Replace(editor.Text, @"[^\u0000-\u007F]+", "");
                if (valEnglish.Length > 1000)
                {
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningCharLimit, AppResources.warningOk);
                    valEnglish = valEnglish.Substring(0, 1000);
                }
                editor.Text = valEnglish;
            }
        }
    }
}
