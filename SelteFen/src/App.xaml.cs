/*
 * Boots the app: it registers libraries, fills the shared Constraints state from device services
 * and stored settings, then picks the first page. When a saved login exists, OnLogin replays it
 * against the service while the constructor waits, and the ResponseType it returns chooses the
 * main shell, the store page or the login page. A successful replay copies credentials into
 * Constraints.Session and, when the cached data needs refreshing, downloads merchants and then
 * products and rewrites the cached settings. OnSleep and OnResume share SleepTime so that
 * SleepSeconds holds how long the app was in the background.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using Newtonsoft.Json;
using Plugin.Settings;
using SelteFen.CustomDependency;
using SelteFen.Localization;
using SelteFen.Models;
using SelteFen.Pages;
using SelteFen.Provider;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;

namespace SelteFen
{
    public partial class App : Application
    {
        public App()
        {
            // Syncfusion license global register
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("<SYNCFUSION_LICENSE_KEY>");

            InitializeComponent();

            #region OneSignal Notification
            OneSignal.Current.StartInit("<ONESIGNAL_APP_ID>").EndInit();
            // The callback stores the player ID only when it runs; OnLogin sends whatever
            // Constraints.OneSignalPlayerID holds at the moment it builds its request.
            OneSignal.Current.IdsAvailable((playerID, pushToken)=>
            {
                Constraints.OneSignalPlayerID = playerID;
            });
            #endregion


            // Start-up state the pages read, set once before the first page is built.
            Constraints.Session = new SessionInfo();
            // If no BaseServiceEndpoint setting was saved, the local default address is used, and
            // every post in OnLogin goes to this value.
            Constraints.BaseServiceEndpoint = CrossSettings.Current.GetValueOrDefault("BaseServiceEndpoint", "http://127.0.0.1:5080/");
            Constraints.ApplicationVersion = DependencyService.Get<IApplicationHelper>().GetAppVersion();
            DeviceHelper device = DependencyService.Get<IDeviceHelper>().GetDevice();
            Constraints.DeviceWidth = device.ScreenWidth;
            Constraints.DeviceHeight = device.ScreenHeight;
            Constraints.DeviceWidthPixel = device.ScreenWidthPixel;
            Constraints.DeviceHeightPixel = device.ScreenHeightPixel;
            Constraints.LoginBackgroundImage = Constraints.GetLoginBackGroundImage();
            Constraints.PageFlag = true;

            // The culture is set before any page is built below, so pages created in this
            // constructor use the chosen AppResources culture.
            ILocalize localize = DependencyService.Get<ILocalize>();
            AppResources.Culture = localize.SetCurrentCultureInfo();
            localize.SetLocale(AppResources.Culture);

            // UserInfo holds a saved login as JSON; if it is empty or missing, the app goes
            // straight to LoginPage.
            string userInfo = CrossSettings.Current.GetValueOrDefault<string>("UserInfo");
            if (!string.IsNullOrEmpty(userInfo))
            {
                // OnLogin runs on a thread-pool task and Wait blocks the constructor until it
                // finishes, so MainPage is always assigned before the constructor returns.
                var onLoginInBackgroundTask = Task.Run(async () =>
                {
                    return await OnLogin(userInfo);
                });

                onLoginInBackgroundTask.Wait();

                // Success opens the main shell, AppOutOfDate opens StorePage, and Failure falls
                // back to the login page.
                if (onLoginInBackgroundTask.Result == ResponseType.Success)
                {
                    MainPage = new MasterPage(new Pages.MainPage());
                }
                else if (onLoginInBackgroundTask.Result == ResponseType.AppOutOfDate)
                {
                    MainPage = new StorePage();
                }
                else
                {
                    MainPage = new NavigationPage(new LoginPage());
                }
            }
            else
            {
                MainPage = new NavigationPage(new LoginPage());
            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            Constraints.SleepTime = DateTime.Now;
        }

        protected override void OnResume()
        {
            TimeSpan timeDifferentInSecond = DateTime.Now.Subtract(Constraints.SleepTime);
            // The cast truncates fractional seconds; for example, sleeping at 10:00:00 and
            // resuming at 10:02:30.8 gives 150.
            Constraints.SleepSeconds = (int)timeDifferentInSecond.TotalSeconds;
        }

        /// <summary>
        /// Replays a stored login and refreshes the cached merchants and products when needed,
        /// returning Failure unless each step it reaches reports Status 0. It returns AppOutOfDate
        /// for one specific login response code.
        /// </summary>
        private async Task<ResponseType> OnLogin(string UserInfo)
        {
            ServiceManager<LoginResponseModel> serviceManager = new ServiceManager<LoginResponseModel>();
            ServiceManager<GetMerchantResponseModel> merchantServiceManager = new ServiceManager<GetMerchantResponseModel>();
            ServiceManager<GetPhysicalProductResponseModel> physicalProductServiceManager = new ServiceManager<GetPhysicalProductResponseModel>();

            ResponseType retVal = ResponseType.Failure;

            try
            {
                // Only the credential and terminal fields of the stored JSON are reused; every
                // other field is rebuilt fresh for this request. A null or malformed value throws
                // here and ends in Failure.
                LoginRequestModel _userInfo = JsonConvert.DeserializeObject<LoginRequestModel>(UserInfo);

                LoginRequestModel loginModel = new LoginRequestModel();
                loginModel.Username = _userInfo.Username;
                loginModel.Password = _userInfo.Password;
                loginModel.DealerCode = _userInfo.DealerCode;
                loginModel.TerminalCode = _userInfo.TerminalCode;
                loginModel.TerminalSerialNumber = _userInfo.TerminalSerialNumber;
                loginModel.LanguageCode = Functions.LanguageCode();
                loginModel.DistributorCode = "";
                loginModel.Latitude = 0;
                loginModel.Longitude = 0;
                loginModel.ReserveInfo = "";
                loginModel.TraceNo = 0;
                loginModel.DevicePrimaryIdentityNumber = Constraints.OneSignalPlayerID;
                // Each request gets its own TrackId, but all three share the single timestamp
                // taken from date.
                loginModel.TrackId = Guid.NewGuid();
                DateTime date = DateTime.Now;
                loginModel.TransactionDateTime = Functions.DateTimeToStringConverter(date, false);
                loginModel.ApplicationVersion = Constraints.ApplicationVersion;

                // On any other platform, TerminalOsType keeps its default value.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    loginModel.TerminalOsType = TerminalOsType.iOS;
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    loginModel.TerminalOsType = TerminalOsType.Android;
                }

                var result = await serviceManager.Post<LoginRequestModel>("login", loginModel, Constraints.BaseServiceEndpoint);
                // A null result or any Status other than 0 is treated as a failed login.
                if (result != null && result.Status == 0)
                {
                    // The session is filled before the downloads, so it stays set even if the
                    // merchant or product call fails and Failure is returned.
                    SetSessionInfo(loginModel);

                    string parameterDownloadTime = CrossSettings.Current.GetValueOrDefault<string>("ParameterDownloadTime");

                    // The code downloads again when there is no download timestamp, when
                    // Functions.DayDifference returns true for it, or when any of UserInfo,
                    // Merchants or Products is empty.
                    if (string.IsNullOrEmpty(parameterDownloadTime) || (!string.IsNullOrEmpty(parameterDownloadTime) && Functions.DayDifference(parameterDownloadTime)) || string.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault<string>("UserInfo")) || string.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault<string>("Merchants")) || string.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault<string>("Products")))
                    {
                        GetMerchantRequestModel _getMerchant = new GetMerchantRequestModel();
                        _getMerchant.Username = _userInfo.Username;
                        _getMerchant.Password = _userInfo.Password;
                        _getMerchant.DealerCode = _userInfo.DealerCode;
                        _getMerchant.TerminalCode = _userInfo.TerminalCode;
                        _getMerchant.TerminalSerialNumber = _userInfo.TerminalSerialNumber;
                        _getMerchant.LanguageCode = Functions.LanguageCode();
                        _getMerchant.DistributorCode = "";
                        _getMerchant.Latitude = 0;
                        _getMerchant.Longitude = 0;
                        _getMerchant.ReserveInfo = "";
                        _getMerchant.TraceNo = 0;
                        _getMerchant.TrackId = Guid.NewGuid();
                        _getMerchant.TransactionDateTime = Functions.DateTimeToStringConverter(date, false);

                        // Products are requested only after the merchant call succeeds; if either
                        // call fails, retVal stays Failure.
                        var resultMerchant = await merchantServiceManager.Post<GetMerchantRequestModel>("GetMerchants", _getMerchant, Constraints.BaseServiceEndpoint);
                        if (resultMerchant != null && resultMerchant.Status == 0)
                        {
                            GetPhysicalProductRequestModel _getPhysicalProduct = new GetPhysicalProductRequestModel();
                            _getPhysicalProduct.Username = _userInfo.Username;
                            _getPhysicalProduct.Password = _userInfo.Password;
                            _getPhysicalProduct.DealerCode = _userInfo.DealerCode;
                            _getPhysicalProduct.TerminalCode = _userInfo.TerminalCode;
                            _getPhysicalProduct.TerminalSerialNumber = _userInfo.TerminalSerialNumber;
                            _getPhysicalProduct.LanguageCode = Functions.LanguageCode();
                            _getPhysicalProduct.DistributorCode = "";
                            _getPhysicalProduct.Latitude = 0;
                            _getPhysicalProduct.Longitude = 0;
                            _getPhysicalProduct.ReserveInfo = "";
                            _getPhysicalProduct.TraceNo = 0;
                            _getPhysicalProduct.TrackId = Guid.NewGuid();
                            _getPhysicalProduct.TransactionDateTime = Functions.DateTimeToStringConverter(date, false);
                            var resultProduct = await physicalProductServiceManager.Post<GetPhysicalProductRequestModel>("GetPhysicalProducts", _getPhysicalProduct, Constraints.BaseServiceEndpoint);
                            if (resultProduct != null && resultProduct.Status == 0)
                            {
                                // Nothing is written until both downloads succeed, so the three
                                // cached values and the timestamp are always replaced together.
                                string jsonMerchant = JsonConvert.SerializeObject(resultMerchant.Merchants);
                                string jsonProduct = JsonConvert.SerializeObject(resultProduct.ProductCategories);
                                // The stored login keeps no password, as LoginPage stores it; the
                                // session already holds it.
                                loginModel.Password = null;
                                string jsonUserinfo = JsonConvert.SerializeObject(loginModel);

                                CrossSettings.Current.AddOrUpdateValue("Merchants", jsonMerchant);
                                CrossSettings.Current.AddOrUpdateValue("Products", jsonProduct);
                                CrossSettings.Current.AddOrUpdateValue("UserInfo", jsonUserinfo);
                                // This timestamp is the value DayDifference checks on the next
                                // start, and it uses the true flag of the converter, unlike the
                                // request timestamps.
                                CrossSettings.Current.AddOrUpdateValue("ParameterDownloadTime", Functions.DateTimeToStringConverter(DateTime.Now, true));

                                retVal = ResponseType.Success;
                            }
                        }
                    }
                    else
                    {
                        // The cache is current, so only the login call was needed.
                        retVal = ResponseType.Success;
                    }
                }
                else
                {
                    // This response code is the only failure that routes to StorePage; every other
                    // failure goes back to LoginPage.
                    if (result != null && result.ResponseCode == "9036")
                    {
                        retVal = ResponseType.AppOutOfDate;
                    }
                    else
                    {
                        retVal = ResponseType.Failure;
                    }
                }
            }
            catch (Exception)
            {
                retVal = ResponseType.Failure;
            }

            return retVal;
        }

        /// <summary>
        /// Copies the login identity into the shared Constraints.Session that later requests read;
        /// DistributorCode is cleared in the same way the requests clear it.
        /// </summary>
        private void SetSessionInfo(LoginRequestModel LoginInfo)
        {
            Constraints.Session.DealerCode = LoginInfo.DealerCode;
            Constraints.Session.DistributorCode = "";
            Constraints.Session.Password = LoginInfo.Password;
            Constraints.Session.TerminalCode = LoginInfo.TerminalCode;
            Constraints.Session.TerminalSerialNumber = LoginInfo.TerminalSerialNumber;
            Constraints.Session.Username = LoginInfo.Username;

        }
    }
}
