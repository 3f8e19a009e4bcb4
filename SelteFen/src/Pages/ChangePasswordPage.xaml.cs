/*
 * Lets a signed-in user replace their password. The constructor sizes the entry and image from
 * device dimensions and mirrors them for Arabic. The submit handler checks the entered text, posts
 * a ChangePassword request through the page's ServiceManager and acts on the reply. On success the
 * new password goes into Constraints.Session and the saved "UserInfo" setting before the app
 * returns to the main page. On failure the server message or a generic warning is shown, and some
 * response codes send the user back to login.
 */
using SelteFen.Localization;
using SelteFen.Models;
using SelteFen.Provider;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        /// <summary>
        /// Typed so that Post turns replies into ChangePasswordResponseModel objects.
        /// </summary>
        ServiceManager<ChangePasswordResponseModel> manager = new ServiceManager<ChangePasswordResponseModel>();

        public ChangePasswordPage()
        {
            InitializeComponent();

            // Sizes are fractions of the device: the entry takes two thirds of the width and the
            // image a 15.5th of the height, so an 800-unit-tall screen gives about 51.6.
            entryTop.WidthRequest = Constraints.DeviceWidth * 2 / 3;
            entryTop.BackgroundColor = Color.White;
            imageEnd.HeightRequest = Constraints.DeviceHeight / 15.5;
            imageEnd.WidthRequest = Constraints.DeviceWidth / 3;

            // For Arabic both views are flipped about the Y axis with zero duration, so the flip
            // is instant, and the entry text is aligned to End.
            if (Constraints.Language == "Arabic")
            {
                entryTop.RotateYTo(180, 0);
                imageEnd.RotateYTo(180, 0);
                entryTop.HorizontalTextAlignment = TextAlignment.End;
            }
            UIHelper.SetLoading(false);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        private async void OnSubmitTapped(object sender, EventArgs args)
        {
            // imageEnd ignores input until the handler's last line re-enables it, so a second tap
            // there cannot start a parallel request while this one is awaited.
            imageEnd.InputTransparent = true;
            // The request is sent only for non-empty text that differs from the session password;
            // the else branches report which check failed.
            if (!string.IsNullOrEmpty(entryTop.Text) && entryTop.Text != Constraints.Session.Password)
            {
                try
                {
                    await UIHelper.SetLoading(true, "");
                    // Password carries the current session password and NewPassword the entered
                    // text; each request gets a fresh Guid as TrackId.
                    ChangePasswordRequestModel request = new ChangePasswordRequestModel
                    {
                        DealerCode = Constraints.Session.DealerCode,
                        DistributorCode = Constraints.Session.DistributorCode,
                        LanguageCode = Functions.LanguageCode(),
                        Latitude = 0.0,
                        Longitude = 0.0,
                        Password = Constraints.Session.Password,
                        ReserveInfo = "",
                        TerminalCode = Constraints.Session.TerminalCode,
                        TerminalSerialNumber = Constraints.Session.TerminalSerialNumber,
                        TraceNo = 0,
                        TrackId = Guid.NewGuid(),
                        TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now, false),
                        Username = Constraints.Session.Username,
                        NewPassword = entryTop.Text
                    };
                    var result = await manager.Post("ChangePassword", request, Constraints.BaseServiceEndpoint);

                    // Status 0 is the only reply treated as success; a null result is reported as
                    // a connection problem.
                    if (result != null && result.Status == 0)
                    {
                        await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
                        // Session and stored settings are both updated, so later requests and a
                        // saved login use the new password. The settings copy is rewritten only
                        // when a "UserInfo" entry already exists.
                        Constraints.Session.Password = entryTop.Text;
                        var valueUserInfo = Plugin.Settings.CrossSettings.Current.GetValueOrDefault<string>("UserInfo");
                        if (!string.IsNullOrEmpty(valueUserInfo))
                        {
                            var userInfo = JsonConvert.DeserializeObject<LoginRequestModel>(valueUserInfo);
                            userInfo.Password = entryTop.Text;
                            var userInfoJson = JsonConvert.SerializeObject(userInfo);

                            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue<string>("UserInfo", userInfoJson);
                        }

                        // Replacing MainPage discards this page.
                        Application.Current.MainPage = new MasterPage(new MainPage());
                    }
                    else
                    {
                        if (result != null)
                        {
                            await UIHelper.SetLoading(false, "");
                            await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
                            // For these five response codes the app is reset to a fresh login page
                            // after the message; other failures stay on this page.
                            if (result.ResponseCode == "USR0001" || result.ResponseCode == "USR0006" || result.ResponseCode == "USR0008" || result.ResponseCode == "USR0009" || result.ResponseCode == "USR0010")
                            {
                                Application.Current.MainPage = new NavigationPage(new LoginPage());
                            }
                        }
                        else
                        {
                            await UIHelper.SetLoading(false, "");
                            await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception from building, posting or handling the reply ends here with a
                    // generic warning.
                    await UIHelper.SetLoading(false, "");
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
                }
            }
            else if (entryTop.Text == Constraints.Session.Password)
            {
                await DisplayAlert(AppResources.warningInfo, AppResources.warningSamePassword, AppResources.warningOk);
            }
            else if (string.IsNullOrEmpty(entryTop.Text))
            {
                await DisplayAlert(AppResources.warningInfo, AppResources.warningInvalidPassword, AppResources.warningOk);
            }
            else
            {
                await DisplayAlert(AppResources.warningInfo, AppResources.warningInvalidPassword, AppResources.warningOk);
            }
            imageEnd.InputTransparent = false;
        }
    }
}
