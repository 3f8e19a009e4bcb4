/*
 * Drives the login screen. The constructor sizes and arranges the controls from the device
 * dimensions, platform and language, and prefills the fields from a remembered login kept in
 * settings. OnLogin checks the four fields and posts a login request. On success it either reuses
 * the merchant and product lists cached in settings or fetches them with two more requests, then
 * replaces the main page with LoginInfoPage. The remember-me choice comes from the native checkbox
 * on Android and from checkboxFlagIOS, flipped by an image tap, on iOS; it decides whether the
 * login, without its password, is saved under UserInfo.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelteFen.Utility;
using Newtonsoft.Json;
using SelteFen.Resources;
using SelteFen.Models;
using SelteFen.Provider;
using SelteFen.CustomControls;
using Plugin.Settings;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        #region #Variable
        /// <summary>
        /// Remember-me state on iOS, where an image stands in for the checkbox. It is seeded in the
        /// constructor from whether UserInfo is stored, flipped by OnCheckTapped and read by
        /// OnLogin.
        /// </summary>
        bool checkboxFlagIOS;
        /// <summary>
        /// Each service call has its own manager typed by its response model. The three are used in
        /// order: login, then merchants, then products.
        /// </summary>
        ServiceManager<LoginResponseModel> manager = new ServiceManager<LoginResponseModel>();
        ServiceManager<GetMerchantResponseModel> merchantManager = new ServiceManager<GetMerchantResponseModel>();
        ServiceManager<GetPhysicalProductResponseModel> productManager = new ServiceManager<GetPhysicalProductResponseModel>();
        #endregion

        #region #Constractor
        public LoginPage()
        {
            InitializeComponent();

            // These static flags are reset every time a LoginPage is built; LoginRotateFlag is
            // cleared again only on the login path that refreshes the cached lists.
            Constraints.Timer = false;

            Constraints.LoginRotateFlag = true;

            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundImage = Constraints.LoginBackgroundImage;

            #region #FontSize
            // Sizes scale with the screen rather than being fixed: with DeviceHeight 800 this
            // label gets font size 32, and the entries and icons below get 800 / 50 = 16.
            lblMerchant.FontSize = (Constraints.DeviceHeight / 25);
            #endregion

            #region #Padding
            // With DeviceWidth 360 and DeviceHeight 800, the side padding is 360 / 8.6 ≈ 41.9, the
            // top padding is 50 and the spacing is 32.
            stkFrame.Padding = new Thickness(((Constraints.DeviceWidth) / 8.6), (Constraints.DeviceHeight / 16), ((Constraints.DeviceWidth) / 8.6), 0);

            stkFrame.Spacing = ((Constraints.DeviceHeight) * 0.040);
            #endregion

            #region #FontSize
            entryTerminalCode.FontSize = (Constraints.DeviceHeight / 50);
            entryTellerCode.FontSize = (Constraints.DeviceHeight / 50);
            entryUserName.FontSize = (Constraints.DeviceHeight / 50);
            entryPassword.FontSize = (Constraints.DeviceHeight / 50);
            #endregion

            #region #Icons
            imgTerminalCode.HeightRequest = (Constraints.DeviceHeight / 50);
            imgTellerCode.HeightRequest = (Constraints.DeviceHeight / 50);
            imgUserName.HeightRequest = (Constraints.DeviceHeight / 50);
            imgPassword.HeightRequest = (Constraints.DeviceHeight / 50);
            #endregion

            // iOS hides the native checkbox and its labels and uses the image checkbox and image
            // labels instead; Android hides the image versions. Each platform therefore shows only
            // one remember-me control.
            if (Device.RuntimePlatform == Device.iOS)
            {
                checkbox.IsEnabled = false;
                checkbox.IsVisible = false;
                lblForgetPassword.IsVisible = false;
                lblForgetPassword.IsEnabled = false;
                lblRememberMe.IsVisible = false;
                lblRememberMe.IsEnabled = false;

                if (Constraints.Language == "Arabic")
                {
                    lblRememberMeIOS.Source = "rememberme-ar.png";
                }
                else
                {
                    lblRememberMeIOS.Source = "rememberme.png";
                }
            }
            else
            {
                lblForgetPassIOS.IsVisible = false;
                lblForgetPassIOS.IsEnabled = false;
                lblRememberMeIOS.IsVisible = false;
                lblRememberMeIOS.IsEnabled = false;
                imgCheckBox.IsVisible = false;
                imgCheckBox.IsEnabled = false;
            }

            // For Arabic, each row is emptied and rebuilt with the entry before its icon, so the
            // icon follows the text, and the text is aligned to the end.
            if (Constraints.Language == "Arabic")
            {
                stkTerminal.Children.Clear();
                stkTerminal.Children.Add(entryTerminalCode);
                stkTerminal.Children.Add(imgTerminalCode);
                stkTeller.Children.Clear();
                stkTeller.Children.Add(entryTellerCode);
                stkTeller.Children.Add(imgTellerCode);
                stkUserName.Children.Clear();
                stkUserName.Children.Add(entryUserName);
                stkUserName.Children.Add(imgUserName);
                stkPassword.Children.Clear();
                stkPassword.Children.Add(entryPassword);
                stkPassword.Children.Add(imgPassword);
                imgLogin.Source = "loginArabic.png";

                entryTerminalCode.HorizontalTextAlignment = TextAlignment.End;
                entryTellerCode.HorizontalTextAlignment = TextAlignment.End;
                entryUserName.HorizontalTextAlignment = TextAlignment.End;
                entryPassword.HorizontalTextAlignment = TextAlignment.End;
            }

            try
            {
                // A remembered login is stored as LoginRequestModel JSON. Only terminal, user and
                // teller codes are copied back, and an empty string counts as nothing remembered.
                var userInfo = CrossSettings.Current.GetValueOrDefault("UserInfo", null);
                if (!string.IsNullOrEmpty(userInfo))
                {
                    var LoginInfo = JsonConvert.DeserializeObject<LoginRequestModel>(userInfo);
                    if (LoginInfo != null)
                    {
                        entryTerminalCode.Text = LoginInfo.TerminalCode;
                        entryUserName.Text = LoginInfo.Username;
                        entryTellerCode.Text = LoginInfo.DealerCode;
                    }
                }

                // The iOS box starts checked exactly when a remembered login exists, so a user who
                // saved one keeps saving unless they untick it.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (string.IsNullOrEmpty(userInfo))
                    {
                        imgCheckBox.Source = "unCheckbox.png";
                        checkboxFlagIOS = false;
                    }
                    else
                    {
                        imgCheckBox.Source = "checkbox.png";
                        checkboxFlagIOS = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Constructors cannot await, so the returned task is not awaited here. The call still
            // runs after the try block, even if reading or parsing UserInfo throws.
            UIHelper.SetLoading(false);
        }
        #endregion

        #region #Login
        /// <summary>
        /// Runs the whole login flow. Every failure branch turns off the loading indicator and
        /// shows an alert; every success branch replaces Application.Current.MainPage. Execution
        /// then reaches the line that makes imgLogin tappable again.
        /// </summary>
        async void OnLogin(object sender, EventArgs e)
        {
            try
            {
                await UIHelper.SetLoading(true);
                // Ignoring taps on the login image while the requests run keeps a second OnLogin
                // from starting in parallel.
                imgLogin.InputTransparent = true;

                // All four fields must be non-empty. IsNullOrEmpty lets whitespace through, so a
                // single space counts as filled.
                if (!string.IsNullOrEmpty(entryTellerCode.Text) &&
                !string.IsNullOrEmpty(entryPassword.Text) &&
                !string.IsNullOrEmpty(entryTerminalCode.Text) &&
                !string.IsNullOrEmpty(entryUserName.Text))
                {
                    #region #Service
                    LoginRequestModel loginModel = new LoginRequestModel();
                    loginModel.Username = entryUserName.Text;
                    loginModel.Password = entryPassword.Text;
                    loginModel.DealerCode = entryTellerCode.Text;
                    loginModel.TerminalCode = entryTerminalCode.Text;
                    // The terminal serial number is sent with the same text as the terminal code;
                    // the merchant and product requests do the same.
                    loginModel.TerminalSerialNumber = entryTerminalCode.Text;
                    loginModel.LanguageCode = Functions.LanguageCode();
                    loginModel.DistributorCode = "";
                    loginModel.Latitude = 0;
                    loginModel.Longitude = 0;
                    loginModel.ReserveInfo = "";
                    loginModel.TraceNo = 0;
                    loginModel.DevicePrimaryIdentityNumber = Constraints.OneSignalPlayerID;
                    // Each request carries a fresh TrackId.
                    loginModel.TrackId = Guid.NewGuid();
                    // This one timestamp is reused for the merchant and product requests'
                    // TransactionDateTime. ParameterDownloadTime is later written from a fresh
                    // DateTime.Now with the converter's other flag.
                    var date = DateTime.Now;
                    loginModel.TransactionDateTime = Functions.DateTimeToStringConverter(date, false);
                    loginModel.ApplicationVersion = Constraints.ApplicationVersion;

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        loginModel.TerminalOsType = TerminalOsType.iOS;
                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        loginModel.TerminalOsType = TerminalOsType.Android;

                    }
                    #endregion

                    // A null result is treated as a connection failure; Status 0 is success, and
                    // any other status shows the server's message or takes the special response
                    // code branch.
                    var result = await manager.Post<LoginRequestModel>("Login", loginModel, Constraints.BaseServiceEndpoint);

                    if (result != null)
                    {
                        if (result.Status == 0)
                        {
                            // LoginInfoPage receives an empty dealer code when the response
                            // carries none.
                            string dealerCode = "";
                            if(!string.IsNullOrEmpty(result.DealerCode))
                            {
                                dealerCode = result.DealerCode;
                            }

                            // Session details are set as soon as login succeeds, before the lists
                            // are refreshed, so they stay set even if a later request fails.
                            SetSessionInfo(loginModel);

                            var parameterDownload = CrossSettings.Current.GetValueOrDefault("ParameterDownloadTime", null);
                            // Refetches when there is no timestamp, when Functions.DayDifference
                            // returns true for the stored one, or when UserInfo, Merchants or
                            // Products is empty. Remember-me stores UserInfo as "", so an
                            // unchecked box makes every next login refetch.
                            if (string.IsNullOrEmpty(parameterDownload) || (!string.IsNullOrEmpty(parameterDownload) && Functions.DayDifference(parameterDownload)) || string.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault("UserInfo", null)) || string.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault("Merchants", null)) || string.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault("Products", null)))
                            {
                                GetMerchantRequestModel request = new GetMerchantRequestModel();
                                request.Username = entryUserName.Text;
                                request.Password = entryPassword.Text;
                                request.DealerCode = entryTellerCode.Text;
                                request.TerminalCode = entryTerminalCode.Text;
                                request.TerminalSerialNumber = entryTerminalCode.Text;
                                request.LanguageCode = Functions.LanguageCode();
                                request.DistributorCode = "";
                                request.Latitude = 0;
                                request.Longitude = 0;
                                request.ReserveInfo = "";
                                request.TraceNo = 0;
                                request.TrackId = Guid.NewGuid();
                                request.TransactionDateTime = Functions.DateTimeToStringConverter(date, false);

                                // The product request is sent only after the merchant request
                                // returns Status 0, and nothing is written to settings until both
                                // have succeeded.
                                var resultMerchant = await merchantManager.Post<GetMerchantRequestModel>("GetMerchants", request, Constraints.BaseServiceEndpoint);

                                if (resultMerchant != null)
                                {
                                    if (resultMerchant.Status == 0)
                                    {
                                        GetPhysicalProductRequestModel productRequest = new GetPhysicalProductRequestModel();
                                        productRequest.Username = entryUserName.Text;
                                        productRequest.Password = entryPassword.Text;
                                        productRequest.DealerCode = entryTellerCode.Text;
                                        productRequest.TerminalCode = entryTerminalCode.Text;
                                        productRequest.TerminalSerialNumber = entryTerminalCode.Text;
                                        productRequest.LanguageCode = Functions.LanguageCode();
                                        productRequest.DistributorCode = "";
                                        productRequest.Latitude = 0;
                                        productRequest.Longitude = 0;
                                        productRequest.ReserveInfo = "";
                                        productRequest.TraceNo = 0;
                                        productRequest.TrackId = Guid.NewGuid();
                                        productRequest.TransactionDateTime = Functions.DateTimeToStringConverter(date, false);

                                        var resultProduct = await productManager.Post<GetPhysicalProductRequestModel>("GetPhysicalProducts", productRequest, Constraints.BaseServiceEndpoint);

                                        if (resultProduct != null)
                                        {
                                            if (resultProduct.Status == 0)
                                            {
                                                // The lists are serialized now, but they are stored
                                                // only after the remember-me choice is applied
                                                // below.
                                                var serializeMerchant = JsonConvert.SerializeObject(resultMerchant.Merchants);
                                                var serializeProduct = JsonConvert.SerializeObject(resultProduct.ProductCategories);


                                                // Android reads the native checkbox and iOS reads
                                                // checkboxFlagIOS, matching which control the
                                                // constructor left visible.
                                                if (Device.RuntimePlatform == Device.Android)
                                                {
                                                    if (checkbox.IsChecked)
                                                    {
                                                        // The saved JSON has a null Password, and loginModel
                                                        // gets its password back afterwards.
                                                        var serialize = SerializeRememberedLogin(loginModel);
                                                        CrossSettings.Current.AddOrUpdateValue("UserInfo", serialize);
                                                    }
                                                    else
                                                    {
                                                        // Storing "" rather than removing the key makes the
                                                        // constructor treat it as nothing remembered and
                                                        // leaves the iOS box unchecked next time.
                                                        CrossSettings.Current.AddOrUpdateValue("UserInfo", "");
                                                    }
                                                }
                                                else
                                                {
                                                    if (checkboxFlagIOS)
                                                    {
                                                        var serialize = SerializeRememberedLogin(loginModel);
                                                        CrossSettings.Current.AddOrUpdateValue("UserInfo", serialize);
                                                    }
                                                    else
                                                    {
                                                        CrossSettings.Current.AddOrUpdateValue("UserInfo", "");
                                                    }
                                                }

                                                CrossSettings.Current.AddOrUpdateValue("Merchants", serializeMerchant);
                                                CrossSettings.Current.AddOrUpdateValue("Products", serializeProduct);
                                                // This timestamp is what Functions.DayDifference
                                                // checks on the next login to decide whether to
                                                // refetch.
                                                CrossSettings.Current.AddOrUpdateValue("ParameterDownloadTime", Functions.DateTimeToStringConverter(DateTime.Now, true));
                                                Constraints.LoginRotateFlag = false;
                                                Application.Current.MainPage = new LoginInfoPage(dealerCode);
                                            }
                                            else
                                            {
                                                // The loading indicator is turned off before each
                                                // alert, because the page stays in place on failure.
                                                await UIHelper.SetLoading(false);
                                                await DisplayAlert(AppResources.warningInfo, resultProduct.Message, AppResources.warningOk);
                                            }


                                        }
                                        else
                                        {
                                            await UIHelper.SetLoading(false);
                                            await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
                                        }

                                    }
                                    else
                                    {
                                        await UIHelper.SetLoading(false);
                                        await DisplayAlert(AppResources.warningInfo, resultMerchant.Message, AppResources.warningOk);
                                    }

                                }
                                else
                                {
                                    await UIHelper.SetLoading(false);
                                    await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
                                }

                            }
                            else
                            {
                                // Cached path: no merchant or product requests are made, but the
                                // remember-me choice is still saved before navigating.
                                if (Device.RuntimePlatform == Device.Android)
                                {
                                    if (checkbox.IsChecked)
                                    {
                                        var serialize = SerializeRememberedLogin(loginModel);
                                        CrossSettings.Current.AddOrUpdateValue("UserInfo", serialize);
                                    }
                                    else
                                    {
                                        CrossSettings.Current.AddOrUpdateValue("UserInfo", "");
                                    }
                                }
                                else
                                {
                                    if (checkboxFlagIOS)
                                    {
                                        var serialize = SerializeRememberedLogin(loginModel);
                                        CrossSettings.Current.AddOrUpdateValue("UserInfo", serialize);
                                    }
                                    else
                                    {
                                        CrossSettings.Current.AddOrUpdateValue("UserInfo", "");
                                    }
                                }

                                Application.Current.MainPage = new LoginInfoPage(dealerCode);
                            }
                        }
                        else
                        {
                            await UIHelper.SetLoading(false);
                            // Response code 9036 sends the user to StorePage instead of showing
                            // the message.
                            if (result.ResponseCode == "9036")
                            {
                                Application.Current.MainPage = new StorePage();
                            }
                            else
                            {
                                await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
                            }
                        }

                    }
                    else
                    {
                        await UIHelper.SetLoading(false);
                        await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
                    }
                }
                else
                {
                    await UIHelper.SetLoading(false);
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningMissingField, AppResources.warningOk);
                }
            }
            catch (Exception)
            {
                // Any exception hides the loading indicator and tells the user.
                await UIHelper.SetLoading(false);
                await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
            }
            // Reached after both success and failure, including the catch, so the login image
            // accepts taps again.
            imgLogin.InputTransparent = false;
        }
        #endregion
        /// <summary>
        /// Copies the submitted credentials into the shared Constraints.Session. DistributorCode is
        /// set to an empty string, the same value the requests send.
        /// </summary>
        void SetSessionInfo(LoginRequestModel LoginInfo)
        {
            Constraints.Session.DealerCode = LoginInfo.DealerCode;
            Constraints.Session.DistributorCode = "";
            Constraints.Session.Password = LoginInfo.Password;
            Constraints.Session.TerminalCode = LoginInfo.TerminalCode;
            Constraints.Session.TerminalSerialNumber = LoginInfo.TerminalSerialNumber;
            Constraints.Session.Username = LoginInfo.Username;
        }

        /// <summary>
        /// Returns the model's JSON with Password set to null, then puts the password back in
        /// finally. The caller's loginModel is unchanged even if serialization throws.
        /// </summary>
        string SerializeRememberedLogin(LoginRequestModel loginModel)
        {
            var password = loginModel.Password;
            loginModel.Password = null;
            try
            {
                return JsonConvert.SerializeObject(loginModel);
            }
            finally
            {
                loginModel.Password = password;
            }
        }

        #region #Event

        void OnTellercodeChanged(object sender, TextChangedEventArgs e)
        {

        }

        void OnUsernameChanged(object sender, TextChangedEventArgs e)
        {

        }

        void OnPasswordChanged(object sender, TextChangedEventArgs e)
        {

        }

        void OnTerminalCodeChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Turns on the loading indicator and then pushes ForgotPasswordPage onto the navigation
        /// stack.
        /// </summary>
        async void OnForgotPasswordTapped(object sender, EventArgs args)
        {
            await UIHelper.SetLoading(true);
            await Navigation.PushAsync(new ForgotPasswordPage());
        }

        /// <summary>
        /// Flips the image and checkboxFlagIOS together so the picture always matches the value
        /// OnLogin reads.
        /// </summary>
        void OnCheckTapped(object sender, EventArgs args)
        {
            if (checkboxFlagIOS == true)
            {
                imgCheckBox.Source = "unCheckbox.png";
                checkboxFlagIOS = false;
            }
            else
            {
                imgCheckBox.Source = "checkbox.png";
                checkboxFlagIOS = true;
            }
        }

        /// <summary>
        /// Completing a field moves focus along terminal code, teller code, user name, password;
        /// completing the password does nothing, so only OnLogin submits.
        /// </summary>
        void OnTerminalCodeCompleted(object sender, EventArgs e)
        {
            entryTellerCode.Focus();
        }

        void OnTellercodeCompleted(object sender, EventArgs e)
        {
            // The user name and password entries get FocusFlag set before Focus; the teller code
            // entry does not.
            entryUserName.FocusFlag = true;
            entryUserName.Focus();
        }

        void OnUsernameCompleted(object sender, EventArgs e)
        {
            entryPassword.FocusFlag = true;
            entryPassword.Focus();
        }

        void OnPasswordCompleted(object sender, EventArgs e)
        {
        }
        #endregion
    }
}
