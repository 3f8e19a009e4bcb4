/*
 * Shows a confirmation screen for a pending sale order and, when the user taps OK, submits it to
 * the backend in two calls. The constructor sizes the frame and images from the device dimensions,
 * mirrors the frame for Arabic, and keeps the merchant code for the later order. OnOkTapped first
 * posts a GetProvision request. Only a Status of 0 leads to a SaleOrder post carrying the returned
 * ProvisionId, the stored merchant code and the order details held in Constraints.SaleOrderModel.
 * Each outcome resets the app root, pops back, or stays on this page after an alert, while Cancel
 * simply pops.
 */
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
        /// <summary>
        /// Provision and order calls use separate managers, one per response model, and both post
        /// to Constraints.BaseServiceEndpoint.
        /// </summary>
        ServiceManager<GetProvisionResponseModel> provisionManager = new ServiceManager<GetProvisionResponseModel>();
        ServiceManager<SaleOrderResponseModel> orderManager = new ServiceManager<SaleOrderResponseModel>();

        /// <summary>
        /// Set once in the constructor and sent as OwnerDealerCode with the order.
        /// </summary>
        string merchantCode = "";
        public SaleOrderConfirmationPage(Position Position, string MerchantCode)
        {
            InitializeComponent();

            merchantCode = MerchantCode;
            // Sizes are fractions of the device size: on a 1050 by 1700 screen the frame gets 150
            // left and right, 200 top and 350 bottom padding, and imgClick becomes a 200 by 200
            // square, sized from the height in both dimensions.
            stkFrame.Padding= new Thickness(Constraints.DeviceWidth * 1.5 / 10.5, Constraints.DeviceHeight * 2.0 / 17, Constraints.DeviceWidth * 1.5 / 10.5, Constraints.DeviceHeight * 3.5 / 17);
            imgClick.HeightRequest = Constraints.DeviceHeight * 2.0 / 17;
            imgClick.WidthRequest = Constraints.DeviceHeight * 2.0 / 17;
            imgOk.HeightRequest = Constraints.DeviceHeight * 1.0 / 17; ;
            // The OK and Cancel images are height/17 tall and width/3.5 wide, so 100 by 300 on the
            // same screen.
            imgOk.WidthRequest = Constraints.DeviceWidth / 3.5;
            imgCancel.HeightRequest = Constraints.DeviceHeight * 1.0 / 17; ;
            imgCancel.WidthRequest = Constraints.DeviceWidth / 3.5;

            stkImage.Padding = new Thickness(0, Constraints.DeviceHeight * 1.0 / 17, 0, Constraints.DeviceHeight * 2.0 / 17);
            stkImageClick.Padding = new Thickness(0, Constraints.DeviceHeight * 1.0 / 35, 0, Constraints.DeviceHeight * 1.0 / 17);

            if (Constraints.Language == "Arabic")
            {
                // A Y rotation of -180 with zero duration mirrors the frame at once for
                // right-to-left reading, and the OK and Cancel images are then swapped for their
                // Arabic versions.
                stkFrame.RotateYTo(-180, 0);
                imgOk.Source = "okArabic.png";
                imgCancel.Source = "cancelArabic.png";
            }

            // Turns off the shared loading indicator once layout is set; the returned task is not
            // awaited.
            UIHelper.SetLoading(false,"");
        }
        async void OnOkTapped(object sender, EventArgs args)
        {
            // The loading indicator stays on across both service calls; every failure branch below
            // turns it off before showing its alert.
            await UIHelper.SetLoading(true, "");
            try
            {
                GetProvisionRequestModel provisionRequest = new GetProvisionRequestModel();
                provisionRequest.DealerCode = Constraints.Session.DealerCode;
                provisionRequest.DistributorCode = Constraints.Session.DistributorCode;
                provisionRequest.LanguageCode = Functions.LanguageCode();
                // Location and trace number are sent as zero and ReserveInfo as empty, so no
                // position is read here.
                provisionRequest.Latitude = 0;
                provisionRequest.Longitude = 0;
                provisionRequest.Password = Constraints.Session.Password;
                provisionRequest.ReserveInfo = "";
                provisionRequest.TerminalCode = Constraints.Session.TerminalCode;
                provisionRequest.TerminalSerialNumber = Constraints.Session.TerminalSerialNumber;
                provisionRequest.TraceNo = 0;
                // Each request gets a fresh TrackId and the current local time formatted by
                // DateTimeToStringConverter.
                provisionRequest.TrackId = Guid.NewGuid();
                provisionRequest.TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now, false);
                provisionRequest.Username = Constraints.Session.Username;
                // A null result is treated as a connection problem and handled in the outer else.
                var result = await provisionManager.Post<GetProvisionRequestModel>("GetProvision", provisionRequest, Constraints.BaseServiceEndpoint);
                if (result != null)
                {
                    // Status 0 means the provision succeeded, and its ProvisionId then ties the
                    // sale order to it.
                    if (result.Status == 0)
                    {
                        //Process for SaleOrder
                        SaleOrderRequestModel orderRequest = new SaleOrderRequestModel();
                        orderRequest.Username = Constraints.Session.Username;
                        orderRequest.Password = Constraints.Session.Password;
                        orderRequest.DealerCode = Constraints.Session.DealerCode;
                        orderRequest.TerminalCode = Constraints.Session.TerminalCode;
                        orderRequest.TerminalSerialNumber = Constraints.Session.TerminalSerialNumber;
                        orderRequest.LanguageCode = Functions.LanguageCode();
                        // Unlike the provision request, the order sends an empty DistributorCode.
                        orderRequest.DistributorCode = "";
                        orderRequest.Latitude = 0;
                        orderRequest.Longitude = 0;
                        orderRequest.ReserveInfo = "";
                        orderRequest.TraceNo = 0;
                        orderRequest.TrackId = Guid.NewGuid();
                        orderRequest.TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now, false);
                        orderRequest.ProvisionId = result.ProvisionId.ToString();
                        orderRequest.OwnerDealerCode = merchantCode;
                        // OrderDetails comes from the shared Constraints.SaleOrderModel, so it
                        // must be filled before this page is used.
                        orderRequest.OrderDetails = Constraints.SaleOrderModel;
                        orderRequest.ApplicationVersion = Constraints.ApplicationVersion;
                        // TerminalOsType is set only for iOS and Android; on any other platform it
                        // keeps the model's default.
                        if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
                        {
                            orderRequest.TerminalOsType = TerminalOsType.iOS;
                        }
                        else if (Xamarin.Forms.Device.RuntimePlatform == Device.Android)
                        {
                            orderRequest.TerminalOsType = TerminalOsType.Android;
                        }
                        var resultOrder = await orderManager.Post<SaleOrderRequestModel>("SaleOrder", orderRequest, Constraints.BaseServiceEndpoint);
                        if (resultOrder != null)
                        {
                            if (resultOrder.Status == 0)
                            {
                                await DisplayAlert(SelteFen.Resources.AppResources.warningInfo, resultOrder.Message, SelteFen.Resources.AppResources.warningOk);
                                // On success the whole navigation stack is replaced by a new
                                // MasterPage around MainPage, so this page is not popped.
                                Application.Current.MainPage = new MasterPage(new MainPage());
                            }
                            else
                            {
                                await UIHelper.SetLoading(false, "");
                                // Each known response code gets its own reaction. DLR0094 shows
                                // the out-of-area text and DLR0062 shows the server message, and
                                // both then pop back. 9036 replaces the root with StorePage
                                // without an alert, and any other code shows the message and stays
                                // here.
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
                                    Application.Current.MainPage = new StorePage();
                                }
                                else
                                {
                                    await DisplayAlert(SelteFen.Resources.AppResources.warningInfo, resultOrder.Message, SelteFen.Resources.AppResources.warningOk);
                                }

                                // Checked after the alert above, so for these codes the user sees
                                // the message first and the root is then replaced by a login page
                                // inside a new NavigationPage.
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
                        // Same code list as for the order response, here applied to a failed
                        // provision.
                        if (result.ResponseCode == "USR0001" || result.ResponseCode == "USR0006"
                                    || result.ResponseCode == "USR0008"|| result.ResponseCode == "USR0009" || result.ResponseCode == "USR0010")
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
            catch (Exception ex)
            {
                // Any exception from either call or from building the requests ends with a generic
                // error alert, leaving the user on this page.
                await UIHelper.SetLoading(false, "");
                await DisplayAlert(SelteFen.Resources.AppResources.warningInfo, SelteFen.Resources.AppResources.warningWrong, SelteFen.Resources.AppResources.warningOk);
            }
        }
        async void OnCancelTapped(object sender, EventArgs args)
        {
            // Cancel returns to the previous page without calling the service.
            await Navigation.PopAsync();
        }
    }
}
