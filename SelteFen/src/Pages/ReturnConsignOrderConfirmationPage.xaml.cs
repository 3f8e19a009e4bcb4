/*
 * Confirms a return consignment order before it is sent. The constructor sizes the layout from the
 * device dimensions, keeps the order detail list, and mirrors the frame for Arabic. Tapping OK
 * makes two service calls in sequence: it first requests a provision, and only when that returns
 * status 0 does it post the return order, carrying the provision id and the stored list. A null
 * response shows a connection warning, and certain response codes move the app to the login page
 * or another page. Cancel pops this page off the navigation stack.
 */
using System;
using System.Collections.Generic;
using SelteFen.Models;
using SelteFen.Provider;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReturnConsignOrderConfirmationPage : ContentPage
    {
        protected async override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// There is one manager per response type, and the generic argument sets the model type
        /// that Post returns, which this page reads for Status, Message, ResponseCode and
        /// ProvisionId.
        /// </summary>
        ServiceManager<GetProvisionResponseModel> provisionManager = new ServiceManager<GetProvisionResponseModel>();

        ServiceManager<ReturnConsignOrderResponseModel> orderManager = new ServiceManager<ReturnConsignOrderResponseModel>();

        /// <summary>
        /// The constructor replaces this empty list with the caller's list reference, and
        /// OnOkTapped sends that same list as the order details.
        /// </summary>
        List<ReturnOrderDetail> ReturnConsignList = new List<ReturnOrderDetail>();

        public ReturnConsignOrderConfirmationPage(List<ReturnOrderDetail> List)
        {
            InitializeComponent();
            // Padding is a fraction of the screen: on a 1050 by 1700 screen the sides get 150
            // each, the top 200 and the bottom 350.
            stkFrame.Padding = new Thickness(Constraints.DeviceWidth * 1.5 / 10.5, Constraints.DeviceHeight * 2 / 17, Constraints.DeviceWidth * 1.5 / 10.5, Constraints.DeviceHeight * 3.5 / 17);
            imgClick.HeightRequest = Constraints.DeviceHeight * 2 / 17;
            // Both sides come from the device height, so the click image stays square on any
            // aspect ratio.
            imgClick.WidthRequest = Constraints.DeviceHeight * 2 / 17;
            imgOk.HeightRequest = Constraints.DeviceHeight * 1 / 17;
            // Width is about 29 percent of the screen width, for example 300 on a 1050-wide
            // screen, while the height follows the screen height.
            imgOk.WidthRequest = Constraints.DeviceWidth / 3.5;
            imgCancel.HeightRequest = Constraints.DeviceHeight * 1 / 17;
            imgCancel.WidthRequest = Constraints.DeviceWidth / 3.5;
            stkImage.Padding = new Thickness(0, Constraints.DeviceHeight * 1 / 17, 0, Constraints.DeviceHeight * 2 / 17);
            stkImageClick.Padding = new Thickness(0, Constraints.DeviceHeight * 1 / 35, 0, Constraints.DeviceHeight * 1 / 17);
            ReturnConsignList = List;
            // For Arabic the frame is rotated 180 degrees about the Y axis to mirror it, and the
            // OK and Cancel images are swapped for their Arabic versions.
            if (Constraints.Language == "Arabic")
            {
                stkFrame.RotateYTo(-180);
                imgOk.Source = "okArabic.png";
                imgCancel.Source = "cancelArabic.png";
            }
            UIHelper.SetLoading(false);
        }

        async void OnOkTapped(object sender, EventArgs args)
        {
            // The overlay is shown before the first call, and each failure branch below hides it
            // again before alerting.
            await UIHelper.SetLoading(true);

            try
            {
                GetProvisionRequestModel objProvision = new GetProvisionRequestModel();
                objProvision.DealerCode = Constraints.Session.DealerCode;
                objProvision.DistributorCode = Constraints.Session.DistributorCode;
                objProvision.LanguageCode = Functions.LanguageCode();
                // Location and trace number are sent as zero, and each request gets its own new
                // TrackId.
                objProvision.Latitude = 0;
                objProvision.Longitude = 0;
                objProvision.Password = Constraints.Session.Password;
                objProvision.ReserveInfo = "";
                objProvision.TerminalCode = Constraints.Session.TerminalCode;
                objProvision.TerminalSerialNumber = Constraints.Session.TerminalSerialNumber;
                objProvision.TraceNo = 0;
                objProvision.TrackId = Guid.NewGuid();
                objProvision.TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now);
                objProvision.Username = Constraints.Session.Username;
                // A null result is treated as a connection failure rather than a service error.
                var result = await provisionManager.Post<GetProvisionRequestModel>("GetProvision", objProvision, Constraints.BaseServiceEndpoint);
                if (result != null)
                {
                    // The order is only built and posted when the provision call reports status 0,
                    // because the order needs the returned ProvisionId.
                    if (result.Status == 0)
                    {
                        ReturnConsignOrderRequestModel objOrder = new ReturnConsignOrderRequestModel();
                        objOrder.Username = Constraints.Session.Username;
                        objOrder.Password = Constraints.Session.Password;
                        objOrder.DealerCode = Constraints.Session.DealerCode;
                        objOrder.TerminalCode = Constraints.Session.TerminalCode;
                        objOrder.TerminalSerialNumber = Constraints.Session.TerminalSerialNumber;
                        objOrder.LanguageCode = Functions.LanguageCode();
                        objOrder.DistributorCode = "";
                        objOrder.Latitude = 0;
                        objOrder.Longitude = 0;
                        objOrder.ReserveInfo = "";
                        objOrder.TraceNo = 0;
                        objOrder.TrackId = Guid.NewGuid();
                        objOrder.TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now);
                        objOrder.ProvisionId = result.ProvisionId.ToString();
                        objOrder.OrderDetails = ReturnConsignList;
                        objOrder.ApplicationVersion = Constraints.ApplicationVersion;

                        // On any other platform TerminalOsType keeps the model's default value.
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            objOrder.TerminalOsType = TerminalOsType.iOS;
                        }
                        else if (Device.RuntimePlatform == Device.Android)
                        {
                            objOrder.TerminalOsType = TerminalOsType.Android;
                        }
                        var resultOrder = await orderManager.Post<ReturnConsignOrderRequestModel>("ReturnConsignOrder", objOrder, Constraints.BaseServiceEndpoint);
                        if (resultOrder != null)
                        {
                            if (resultOrder.Status == 0)
                            {
                                // On success the message is shown, and then the root page is
                                // replaced, which discards this page and the whole navigation
                                // stack.
                                await DisplayAlert(AppResources.warningInfo, resultOrder.Message, AppResources.warningOk);
                                Application.Current.MainPage = new MasterPage(new MainPage());
                            }
                            else
                            {
                                await UIHelper.SetLoading(false);
                                // These response codes show the message and then send the user to
                                // a fresh login page as the new root.
                                if (resultOrder.ResponseCode == "USR0001" || resultOrder.ResponseCode == "USR0006" || resultOrder.ResponseCode == "USR0008" || resultOrder.ResponseCode == "USR0009" || resultOrder.ResponseCode == "USR0010")
                                {
                                    await DisplayAlert(AppResources.warningInfo, resultOrder.Message, AppResources.warningOk);
                                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                                }
                                else if (resultOrder.ResponseCode == "9036")
                                {
                                    // This code switches to the store page without showing the
                                    // service message.
                                    Application.Current.MainPage = new StorePage();
                                }
                                else
                                {
                                    // For all other codes the user stays on this page and can tap
                                    // OK again, which starts with a new provision request.
                                    await DisplayAlert(AppResources.warningInfo, resultOrder.Message, AppResources.warningOk);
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
                        // A failed provision always shows its message, and only the same set of
                        // response codes leads on to the login page.
                        await UIHelper.SetLoading(false);
                        await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
                        if (result.ResponseCode == "USR0001" || result.ResponseCode == "USR0006" || result.ResponseCode == "USR0008" || result.ResponseCode == "USR0009" || result.ResponseCode == "USR0010")
                        {
                            Application.Current.MainPage = new NavigationPage(new LoginPage());
                        }
                    }
                }
                else
                {
                    await UIHelper.SetLoading(false);
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
                }
            }
            catch (Exception e)
            {
                // Any exception hides the loading overlay and tells the user, who stays on this
                // page.
                await UIHelper.SetLoading(false);
                await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
            }
        }

        async void OnCancelTapped(object sender, EventArgs args)
        {
            // Cancel assumes this page was pushed onto a navigation stack, and it returns without
            // sending anything.
            await Navigation.PopAsync();
        }
    }
}
