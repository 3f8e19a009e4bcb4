/*
 * Shows a merchant picker filled from the cached "Merchants" setting and, when the user submits,
 * resolves the picked name to a dealer code. After a confirmation dialog it either starts a
 * seven-page survey for that merchant or posts a "SetDealerActivity" request for it directly. The
 * constructor sizes the layout from the device dimensions and mirrors it for Arabic.
 * FindMerchantId re-reads the same setting on each call, so picker names and code lookups both
 * come from that one cached JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.Settings;
using SelteFen.Models;
using SelteFen.Pages;
using SelteFen.Provider;
using SelteFen.Resources;
using SelteFen.Utility;
using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfAutoComplete.XForms;


namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MerchantVisitPage : ContentPage
    {
        private Survey surveyModel;

        protected override async void OnAppearing()
        {
            base.OnAppearing();


        }


        String _merchant = "";

        public MerchantVisitPage()
        {
            InitializeComponent();
            List<String> merchantNames = new List<string>();
            // Horizontal padding is 1.7/9.5 (about 17.9%) of the device width on each side, so a
            // width of 360 gives about 64.4 units left and right.
            stkTop.Padding = new Thickness(Constraints.DeviceWidth*1.7/9.5, 10, Constraints.DeviceWidth * 1.7 / 9.5, 10);
            // The picker is 0.8/15 of the device height tall, so a height of 800 gives about 42.7
            // units.
            picker.HeightRequest = Constraints.DeviceHeight * 0.8 / 15;
            imageSubmit.HeightRequest = Constraints.DeviceHeight / 15.5;
            imageSubmit.WidthRequest = Constraints.DeviceWidth / 3;


            // "Merchants" holds a JSON array of merchants; with none cached the list is empty.
            var merchantsJson = CrossSettings.Current.GetValueOrDefault<String>("Merchants", "");
            List<Merchant> merchants = JsonConvert.DeserializeObject<List<Merchant>>(merchantsJson) ?? new List<Merchant>();
            foreach (Merchant m in merchants)
            {
                merchantNames.Add(m.DealerName);
            }
            picker.DataSource = merchantNames;

            // Suggestions only list names that start with the typed text, and the full list opens
            // as soon as the field gets focus.
            picker.SuggestionMode = SuggestionMode.StartsWith;
            picker.ShowSuggestionsOnFocus = true;
            picker.TextSize = 12;
            picker.DropDownTextSize = 9;


            if (Constraints.Language == "Arabic")
            {
                // Turning the main stack 180 degrees about the Y axis mirrors it horizontally for
                // right-to-left reading, and the submit image is swapped for its Arabic version.
                stkMain.RotateYTo(180);
                imageSubmit.Source = "submitArabic.png";
            }

            UIHelper.SetLoading(false);

        }



        async void OnSubmitTapped(object sender, EventArgs args)
        {
            // With nothing picked, SelectedValue is null and the ?. leaves the string null, so the
            // empty check below catches both null and "".
            var selectedMerchant = picker.SelectedValue?.ToString();
            bool startSurvey=false;
            if (String.IsNullOrEmpty(selectedMerchant))
            {
                await DisplayAlert(AppResources.warningInfo, AppResources.warningMissingField, AppResources.warningOk);
                return;
            }

            // A null code covers a missing or unreadable merchant cache as well as a name with no
            // match, and all of these lead to the re-login alert.
            var merchantCode = FindMerchantId(selectedMerchant);

            if (merchantCode!=null)
            {
                try
                {
                    // If the dialog throws, startSurvey stays false and the visit is logged directly
                    // instead of starting the survey.
                    startSurvey = await DisplayAlert(AppResources.warningInfo, AppResources.warningSurveyCont, AppResources.warningAccept, AppResources.warningDecline);
                }
                catch (Exception ex)
                {

                }

                if (startSurvey)
                {
                    // yes answer
                    surveyModel = new Survey();


                    surveyModel.SurveyMerchant = merchantCode;

                    var sPageList = new List<SurveyPage>();

                    // Builds 7 pages, each holding 3 fresh SurveyItem objects, so the survey
                    // always starts with 21 empty items.
                    for (int j = 0; j < 7; j++)
                    {

                        var sPage = new SurveyPage();
                        var items = new List<SurveyItem>();

                        for (int i = 0; i < 3; i++)
                        {
                            items.Add(new SurveyItem());
                        }

                        sPage.Items = items.ToArray();

                        sPageList.Add(sPage);


                    }


                    surveyModel.Pages = sPageList.ToArray();


                    // Clears the seven entries of Constraints.SurveyNextFlag, one per page built
                    // above, so no value left by an earlier survey remains.
                    for (int i = 0; i < 7; i++)
                    {
                        Constraints.SurveyNextFlag[i] = false;
                    }

                    await Navigation.PushModalAsync(new SurveyPage1(surveyModel));

                }
                else
                {
                    // no answer

                    await UIHelper.SetLoading(true);
                    try
                    {
                        var setDealerActivityServiceManager = new ServiceManager<SetDealerActivityResponseModel>();

                        // The request carries the session credentials and sends the picked
                        // merchant's code as OwnerDealerCode. Coordinates and TraceNo are sent as
                        // zero, and each submission gets a new TrackId.
                        var setDealerActivityRequestModel = new SetDealerActivityRequestModel()
                        {
                            DealerCode = Constraints.Session.DealerCode,
                            DistributorCode = Constraints.Session.DistributorCode,
                            LanguageCode = Functions.LanguageCode(),
                            Latitude = 0,
                            Longitude = 0,
                            Password = Constraints.Session.Password,
                            ReserveInfo = "",
                            TerminalCode = Constraints.Session.TerminalCode,
                            TerminalSerialNumber = Constraints.Session.TerminalSerialNumber,
                            TraceNo = 0,
                            TrackId = Guid.NewGuid(),
                            TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now),
                            Username = Constraints.Session.Username,
                            OperationCode = "985",
                            OwnerDealerCode = merchantCode
                        };

                        var result = await setDealerActivityServiceManager.Post<SetDealerActivityRequestModel>("SetDealerActivity", setDealerActivityRequestModel, Constraints.BaseServiceEndpoint);

                        // A null response counts as a connection failure. Any non-null response is
                        // judged by its Status, where 0 means success.
                        if (result != null)
                        {
                            if (result.Status == 0)
                            {
                                // success
                                await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
                                // Replacing MainPage drops this page and its navigation stack and
                                // returns the user to the main menu.
                                Application.Current.MainPage = new MasterPage(new MainPage());

                            }
                            else
                            {
                                if (result.ResponseCode == "DLR0094")
                                {
                                    await DisplayAlert(AppResources.warningInfo, AppResources.warningOutofArea, AppResources.warningOk);
                                }
                                else
                                {
                                    await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
                                }

                                // These response codes also send the user to a new login page. Any
                                // other failure leaves the user on this page to try again.
                                if (result.ResponseCode == "USR0001" || result.ResponseCode == "USR0006" || result.ResponseCode == "USR0008" || result.ResponseCode == "USR0009" || result.ResponseCode == "USR0010")
                                    Application.Current.MainPage = new NavigationPage(new LoginPage());

                            }



                        }
                        else
                        {
                            await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from building or posting the request ends here with a
                        // generic alert, so control still reaches the line that turns the loading
                        // indicator off.
                        await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
                    }

                    await UIHelper.SetLoading(false);
                }
            }
            else
            {
                await DisplayAlert(AppResources.warningInfo, AppResources.warningReLogin, AppResources.warningOk);
            }
        }

        /// <summary>
        /// Keeps the code of the last name that resolved. A name that does not resolve leaves the
        /// earlier value in _merchant unchanged.
        /// </summary>
        void OnPickerSelectedValue(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {

            String merchantName= picker.SelectedValue?.ToString();
            var merchantCode = FindMerchantId(merchantName);
            if (!string.IsNullOrEmpty(merchantCode))
            {
                _merchant = merchantCode;
            }
        }

        /// <summary>
        /// Returns the DealerCode of the first cached merchant whose DealerName equals the given
        /// name, or null. It parses the setting again on every call instead of using the list built
        /// in the constructor.
        /// </summary>
        string FindMerchantId(string MerchantName)
        {
            
            string retCode="";
            var merchantsJson = CrossSettings.Current.GetValueOrDefault<String>("Merchants");

            // A missing or empty setting skips parsing and returns null.
            if(!string.IsNullOrEmpty(merchantsJson))
            {
                List<Merchant> merchants = JsonConvert.DeserializeObject<List<Merchant>>(merchantsJson);
                if (merchants == null)
                    return null;

                try
                {
                    // When no name matches, Find returns null and reading DealerCode throws. The
                    // catch turns that into a null result.
                    retCode = merchants.Find(x => x.DealerName == MerchantName).DealerCode;
                }
                catch (Exception ex)
                {
                    retCode = null;
                }
            }
            else
            {
                retCode = null;
            }
            

            return retCode;
        }

    }
}
