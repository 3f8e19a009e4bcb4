/*
 * Collects a teller code, username and phone number, posts them to the "CreateOTP" service, and on
 * success opens the password creation page with the same three values. The constructor sizes the
 * layout from the device dimensions and swaps to right-aligned entries and an Arabic button image
 * when the language is Arabic. The submit handler shows the loading indicator first and hides it
 * again on each failure path.
 */
using System;
using SelteFen.Models;
using SelteFen.Provider;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ContentPage
    {
        /// <summary>
        /// One manager instance is kept for the page and reused by every submit.
        /// </summary>
        ServiceManager<CreateOTPResponseModel> manager = new ServiceManager<CreateOTPResponseModel>();
        public ForgotPasswordPage()
        {
            InitializeComponent();
            BackgroundImage = Constraints.LoginBackgroundImage;
            // Each side gets one sixth of the device width, so a 360-wide device gets 60 on each
            // side and leaves two thirds of the width for the form.
            stkMain.Padding = new Thickness(Constraints.DeviceWidth / 6, 0, Constraints.DeviceWidth / 6, 0);
            imgOk.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgOk.WidthRequest = Constraints.DeviceWidth / 3;
            if (Constraints.Language == "Arabic")
            {
                entryUserName.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End;
                entryTellerCode.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End;
                entryPhoneNumber.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End;
                imgOk.Source = "submitArabic.png";
            }
            // Not awaited, so the constructor returns without waiting for the indicator to be
            // hidden.
            UIHelper.SetLoading(false, "");
        }
        private async void OnClicked(object sender, EventArgs args)
        {
            try
            {
                await UIHelper.SetLoading(true, "");
                CreateOTPRequestModel createOTPModel = new CreateOTPRequestModel();
                createOTPModel.DealerCode = entryTellerCode.Text;
                createOTPModel.LanguageCode = Functions.LanguageCode();
                // Location, reserve info and trace number are sent as fixed zero or empty values,
                // while TrackId below gets a fresh GUID for each request.
                createOTPModel.Latitude = 0;
                createOTPModel.Longitude = 0;
                createOTPModel.ReserveInfo = "";
                createOTPModel.TraceNo = 0;
                createOTPModel.TrackId = Guid.NewGuid();
                DateTime date = DateTime.Now;
                createOTPModel.TransactionDateTime = Functions.DateTimeToStringConverter(date, false);
                createOTPModel.Username = entryUserName.Text;
                createOTPModel.Msisdn = entryPhoneNumber.Text;

                // Status 0 in a non-null response counts as success; a null response is reported
                // as a connection problem instead of using its message.
                CreateOTPResponseModel Response = await manager.Post<CreateOTPRequestModel>("CreateOTP", createOTPModel, Constraints.BaseServiceEndpoint);
                if (Response != null && Response.Status == 0)
                {
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningOTPSuccess, AppResources.warningOk);
                    await Navigation.PushModalAsync(new CreatePasswordPage(entryUserName.Text, entryTellerCode.Text, entryPhoneNumber.Text));
                }
                else
                {
                    if (Response != null)
                    {
                        await UIHelper.SetLoading(false, "");
                        await DisplayAlert(AppResources.warningInfo, Response.Message, AppResources.warningOk);
                        // For these response codes, the whole navigation stack is replaced by a
                        // new login page wrapped in a NavigationPage, so the user cannot go back
                        // to this page.
                        if (Response.ResponseCode == "USR0001" || Response.ResponseCode == "USR0006" || Response.ResponseCode == "USR0008" || Response.ResponseCode == "USR0009" || Response.ResponseCode == "USR0010")
                            Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }
                    else
                    {
                        await UIHelper.SetLoading(false, "");
                        await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
                    }
                }
            }
            catch (Exception e)
            {
                await UIHelper.SetLoading(false, "");
                await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
            }
        }
        private void OnUsernameChanged(object sender, TextChangedEventArgs e)
        {
        }
        private void OnTellercodeChanged(object sender, TextChangedEventArgs e)
        {
        }
        private void OnPhoneNumberChanged(object sender, TextChangedEventArgs e)
        {
        }
        /// <summary>
        /// Completing the teller code moves focus to the username, and completing the username
        /// moves it to the phone number, matching the form order.
        /// </summary>
        private void OnTellercodeCompleted(object sender, EventArgs e)
        {
            entryUserName.Focus();
        }
        private void OnUsernameCompleted(object sender, EventArgs e)
        {
            entryPhoneNumber.Focus();
        }
        private void OnPhoneNumberCompleted(object sender, EventArgs e)
        {
        }
    }
}
