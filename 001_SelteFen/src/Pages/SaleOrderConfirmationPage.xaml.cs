using Plugin.Geolocator.Abstractions;
using System;
using SelteFen.CustomControls;
using SelteFen.Models;
using SelteFen.Provider;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderConfirmationPage : ContentPage
    {
        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }
        ServiceManager<GetProvisionResponseModel> manager1 = new ServiceManager<GetProvisionResponseModel>();
        ServiceManager<SaleOrderResponseModel> manager2 = new ServiceManager<SaleOrderResponseModel>();

        string Merchant = "";
        public SaleOrderConfirmationPage(Position Position, string MerchantCode)
        {
            InitializeComponent();

            Merchant = MerchantCode;
            // Padding scales with the screen. For example, a 360×640 device gets about 51.4 on
            // each side (360×1.5/10.5), 75.3 on top (640×2/17) and 131.8 at the bottom
            // (640×3.5/17).
            stkFrame.Padding= new Thickness(Constraints.DeviceWidth * 1.5 / 10.5, Constraints.DeviceHeight * 2.0 / 17, Constraints.DeviceWidth * 1.5 / 10.5, Constraints.DeviceHeight * 3.5 / 17);
            imgClick.HeightRequest = Constraints.DeviceHeight * 2.0 / 17;
            imgClick.WidthRequest = Constraints.DeviceHeight * 2.0 / 17;
            // Both buttons share the same size: 1/17 of the height tall and 1/3.5 of the width
            // wide. For example, on 360×640 that is about 37.6 by 102.9.
            imgOk.HeightRequest = Constraints.DeviceHeight * 1.0 / 17; ;
            imgOk.WidthRequest = Constraints.DeviceWidth / 3.5;
            imgCancel.HeightRequest = Constraints.DeviceHeight * 1.0 / 17; ;
            imgCancel.WidthRequest = Constraints.DeviceWidth / 3.5;

            stkImage.Padding = new Thickness(0, Constraints.DeviceHeight * 1.0 / 17, 0, Constraints.DeviceHeight * 2.0 / 17);
            stkImageClick.Padding = new Thickness(0, Constraints.DeviceHeight * 1.0 / 35, 0, Constraints.DeviceHeight * 1.0 / 17);

            if (Constraints.Language == "Arabic")
            {
                // A zero-length Y rotation mirrors the whole frame at once for right-to-left
                // layout. The button images are swapped for variants meant for the mirrored
                // layout.
                stkFrame.RotateYTo(-180, 0);
                imgOk.Source = "okArabic.png";
                imgCancel.Source = "cancelArabic.png";
            }

            // This hides any overlay still showing from the previous screen. The task is not
            // awaited, so the constructor does not wait for it.
            var x = UIHelper.SetLoading(false,"");
        }
        /// <summary>
        /// Runs when OK is tapped. It asks the server for a provision id, then submits the sale
        /// order that uses it. Each outcome either shows a message, pops this page, or replaces the
        /// app's root page.
        /// </summary>
        async void OnOkTapped(object sender, EventArgs args)
        {
            // The loading overlay goes up before any request. Every failure path below hides it
            // again before showing an alert. The success path does not hide it, because that path
            // replaces the whole root page.
            await UIHelper.SetLoading(true, "");
            try
            {
                GetProvisionRequestModel req = new GetProvisionRequestModel();
                req.DealerCode = Constraints.Session.DealerCode;
                req.DistributorCode = Constraints.Session.DistributorCode;
                req.LanguageCode = Functions.LanguageCode();
                req.Latitude = 0;
                req.Longitude = 0;
                req.Password = Constraints.Session.Password;
                req.ReserveInfo = "";
                req.TerminalCode = Constraints.Session.TerminalCode;
                req.TerminalSerialNumber = Constraints.Session.TerminalSerialNumber;
                req.TraceNo = 0;
                req.TrackId = Guid.NewGuid();
                DateTime now = DateTime.Now;
                req.TransactionDateTime = Functions.DateTimeToStringConverter(now, false);
                req.Username = Constraints.Session.Username;
                var result = await manager1.Post<GetProvisionRequestModel>("GetProvision", req, Constraints.BaseServiceEndpoint);
                if (result != null)
                {
                    // A status of 0 means success. For any other status the server's own message
                    // is shown, and no sale order is sent.
                    if (result.Status == 0)
                    {
                        long provisionId = result.ProvisionId;

                        //Process for SaleOrder
                        SaleOrderRequestModel req1 = new SaleOrderRequestModel();
                        req1.Username = Constraints.Session.Username;
                        req1.Password = Constraints.Session.Password;
                        req1.DealerCode = Constraints.Session.DealerCode;
                        req1.TerminalCode = Constraints.Session.TerminalCode;
                        req1.TerminalSerialNumber = Constraints.Session.TerminalSerialNumber;
                        req1.LanguageCode = Functions.LanguageCode();
                        req1.DistributorCode = "";
                        req1.Latitude = 0;
                        req1.Longitude = 0;
                        req1.ReserveInfo = "";
                        req1.TraceNo = 0;
                        req1.TrackId = Guid.NewGuid();
                        DateTime now1 = DateTime.Now;
                        req1.TransactionDateTime = Functions.DateTimeToStringConverter(now1, false);
                        // The sale order is tied to the provision id returned by the first call,
                        // sent as a string.
                        req1.ProvisionId = result.ProvisionId.ToString();
                        req1.OwnerDealerCode = Merchant;
                        // The order lines come from the shared Constraints.SaleOrderModel,
                        // prepared before this page opens.
                        req1.OrderDetails = Constraints.SaleOrderModel;
                        req1.ApplicationVersion = Constraints.ApplicationVersion;
                        // On any platform other than iOS or Android, TerminalOsType keeps its
                        // default value.
                        if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                        {
                            req1.TerminalOsType = TerminalOsType.iOS;
                        }
                        else if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                        {
                            req1.TerminalOsType = TerminalOsType.Android;
                        }
                        var resultOrder = await manager2.Post<SaleOrderRequestModel>("SaleOrder", req1, Constraints.BaseServiceEndpoint);
                        if (resultOrder != null)
                        {
                            if (resultOrder.Status == 0)
                            {
                                await DisplayAlert(SelteFen.Resources.AppResources.warningInfo, resultOrder.Message, SelteFen.Resources.AppResources.warningOk);
                                // Setting MainPage throws away the navigation stack, so there is
                                // no need to pop this page.
                                Application.Current.MainPage = new MasterPage(new MainPage());
                            }
                            else
                            {
                                await UIHelper.SetLoading(false, "");
                                // DLR0094 shows a local out-of-area text instead of the server
                                // message, then returns to the previous page.
                                if (resultOrder.ResponseCode == "DLR0094")
                                {
                                    await DisplayAlert(SelteFen.Resources.AppResources.warningInfo, SelteFen.Resources.AppResources.warningOutofArea, SelteFen.Resources.AppResources.warningOk);
                                    await Navigation.PopAsync();
                                }
                                else if (resultOrder.ResponseCode == "DLR0062")
                                {
                                    await DisplayAlert(SelteFen.Resources.AppResources.warningInfo, resultOrder.Message, SelteFen.Resources.AppResources.warningOk);
                                    await Navigation.PopAsync();
                                }
                                else if (resultOrder.ResponseCode == "9036")
                                {
                                    // 9036 replaces the root with StorePage and shows no alert.
                                    Application.Current.MainPage = new StorePage();
                                }
                                else
                                {
                                    await DisplayAlert(SelteFen.Resources.AppResources.warningInfo, resultOrder.Message, SelteFen.Resources.AppResources.warningOk);
                                }

                                // This check runs after the code-specific branch above. A USR code
                                // therefore first shows the server message through the final else,
                                // and only then moves to the login page.
                                if (resultOrder.ResponseCode == "USR0001"|| resultOrder.ResponseCode == "USR0006"
                                        || resultOrder.ResponseCode == "USR0008" || resultOrder.ResponseCode == "USR0009" || resultOrder.ResponseCode == "USR0010")
                                {
                                    App.Current.MainPage = new NavigationPage(new LoginPage());
                                }
                            }
                        }
                        else
                        {
                            await UIHelper.SetLoading(false, "");
                            await DisplayAlert(SelteFen.Resources.AppResources.warningInfo, SelteFen.Resources.AppResources.warningServiceConnection, SelteFen.Resources.AppResources.warningOk);
                        }

                    }
                    else
                    {
                        await UIHelper.SetLoading(false, "");
                        await DisplayAlert(SelteFen.Resources.AppResources.warningInfo, result.Message, SelteFen.Resources.AppResources.warningOk);
                        // Same session codes as the sale-order branch. They send the user back to
                        // login after the message is shown.
                        if (result.ResponseCode == "USR0001" || result.ResponseCode == "USR0006"
                                    || result.ResponseCode == "USR0008"|| result.ResponseCode == "USR0009" || result.ResponseCode == "USR0010")
                        {
                            App.Current.MainPage = new NavigationPage(new LoginPage());
                        }
                    }
                }
                else
                {
                    // A null result means no usable reply came back. A generic connection message
                    // is shown instead of a server message.
                    await UIHelper.SetLoading(false, "");
                    await DisplayAlert(SelteFen.Resources.AppResources.warningInfo, SelteFen.Resources.AppResources.warningServiceConnection, SelteFen.Resources.AppResources.warningOk);
                }
            }
            catch (Exception ex)
            {
                await UIHelper.SetLoading(false, "");
                await DisplayAlert(SelteFen.Resources.AppResources.warningInfo, SelteFen.Resources.AppResources.warningWrong, SelteFen.Resources.AppResources.warningOk);
            }
        }
        async void OnCancelTapped(object sender, EventArgs args)
        {
            // Cancel only returns to the previous page. No request is sent.
            await Navigation.PopAsync();
        }
    }
}
