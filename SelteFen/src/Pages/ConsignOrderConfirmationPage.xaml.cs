/*
 * Confirms a consign order built from the list of order details passed to the constructor, with
 * sizes scaled to the device and a mirrored layout for Arabic. When OK is tapped, the page makes
 * two service calls in a fixed order. First it requests a provision. Only if that succeeds does it
 * post the order, carrying the returned ProvisionId and the stored list. The response codes then
 * decide whether the app goes to the main page, the login page or the store page, or stays here.
 * Cancel pops the page without calling any service.
 */
using System;
using System.Collections.Generic;
using SelteFen.CustomControls;
using SelteFen.Models;
using SelteFen.Provider;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsignOrderConfirmationPage : ContentPage
    {
        /// <summary>
        /// Used only for the first call (GetProvision).
        /// </summary>
        ServiceManager<GetProvisionResponseModel> provisionManager = new ServiceManager<GetProvisionResponseModel>();
        /// <summary>
        /// Used only for the second call (ConsignOrder), which runs after a successful provision.
        /// </summary>
        ServiceManager<ConsignOrderResponseModel> orderManager = new ServiceManager<ConsignOrderResponseModel>();

        /// <summary>
        /// Set in the constructor and sent unchanged as OrderDetails; the page reads it but never
        /// edits it.
        /// </summary>
        List<ConsignOrderDetail> ConsignList = new List<ConsignOrderDetail>();
        public ConsignOrderConfirmationPage(List<ConsignOrderDetail> List)
        {
            InitializeComponent();

            // Padding scales with the screen. For example, with a width of 1050 and a height of
            // 1700, the left and right padding are 150, the top is 200 and the bottom is 350.
            stkFrame.Padding = new Thickness(Constraints.DeviceWidth * 1.5 / 10.5, Constraints.DeviceHeight * 2.0 / 17.0, Constraints.DeviceWidth * 1.5 / 10.5, Constraints.DeviceHeight * 3.5 / 17.0);

            // A square sized from the height only, so with a height of 1700 it is 200 by 200.
            imgClick.HeightRequest = Constraints.DeviceHeight * 2.0 / 17.0;
            imgClick.WidthRequest = Constraints.DeviceHeight * 2.0 / 17.0;

            // OK and Cancel share one size: height/17 by width/3.5, for example 100 by 300 on a
            // 1050 by 1700 screen.
            imgOk.HeightRequest = Constraints.DeviceHeight * 1.0 / 17.0;
            imgOk.WidthRequest = Constraints.DeviceWidth / 3.5;

            imgCancel.HeightRequest = Constraints.DeviceHeight * 1.0 / 17.0;
            imgCancel.WidthRequest = Constraints.DeviceWidth / 3.5;

            stkImage.Padding = new Thickness(0, Constraints.DeviceHeight * 1.0 / 17.0, 0, Constraints.DeviceHeight * 2.0 / 17.0);

            stkImageClick.Padding = new Thickness(0, Constraints.DeviceHeight * 1.0 / 35.0, 0, Constraints.DeviceHeight * 1.0 / 17.0);

            // Assigns the caller's list reference, so later changes the caller makes to that list
            // show up in the order that is sent.
            ConsignList = List;

            // For Arabic, the frame is turned 180 degrees about the Y axis to mirror it, and the
            // button images are swapped; the rotation task is not awaited.
            if (Constraints.Language == "Arabic")
            {
                stkFrame.RotateYTo(-180);
                imgOk.Source = "okArabic.png";
                imgCancel.Source = "cancelArabic.png";
            }



            // Constructors cannot await, so the loading indicator is turned off without waiting.
            UIHelper.SetLoading(false, "");
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// The order request needs the ProvisionId from the first response, so the two posts must
        /// run one after the other.
        /// </summary>
        async void OnOkTapped(object sender, EventArgs args)
        {
            // The indicator goes on before any network call, and each failure branch below turns
            // it off again.
            await UIHelper.SetLoading(true, "");

            GetProvisionRequestModel getProvisionRequestModel = new GetProvisionRequestModel();
            getProvisionRequestModel.DealerCode = Constraints.Session.DealerCode;
            getProvisionRequestModel.DistributorCode = Constraints.Session.DistributorCode;
            getProvisionRequestModel.LanguageCode = Functions.LanguageCode();
            // Location and TraceNo are sent as zero, and ReserveInfo as an empty string, in both
            // requests.
            getProvisionRequestModel.Latitude = 0;
            getProvisionRequestModel.Longitude = 0;
            getProvisionRequestModel.Password = Constraints.Session.Password;
            getProvisionRequestModel.ReserveInfo = "";
            getProvisionRequestModel.TerminalCode = Constraints.Session.TerminalCode;
            getProvisionRequestModel.TerminalSerialNumber = Constraints.Session.TerminalSerialNumber;
            getProvisionRequestModel.TraceNo = 0;
            // Each request carries a fresh TrackId.
            getProvisionRequestModel.TrackId = Guid.NewGuid();
            getProvisionRequestModel.TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now, false);
            getProvisionRequestModel.Username = Constraints.Session.Username;

            // A null result means no usable response and is handled as a connection failure in the
            // final else.
            var result = await provisionManager.Post<GetProvisionRequestModel>("GetProvision", getProvisionRequestModel, Constraints.BaseServiceEndpoint);

            if (result != null)
            {
                // In both responses, Status 0 is treated as success.
                if (result.Status == 0)
                {
                    ConsignOrderRequestModel consignOrderRequestModel = new ConsignOrderRequestModel();
                    consignOrderRequestModel.Username = Constraints.Session.Username;
                    consignOrderRequestModel.Password = Constraints.Session.Password;
                    consignOrderRequestModel.DealerCode = Constraints.Session.DealerCode;
                    consignOrderRequestModel.TerminalCode = Constraints.Session.TerminalCode;
                    consignOrderRequestModel.TerminalSerialNumber = Constraints.Session.TerminalSerialNumber;
                    consignOrderRequestModel.LanguageCode = Functions.LanguageCode();
                    // Unlike the provision request, which sends the session's distributor code,
                    // this request sends an empty one.
                    consignOrderRequestModel.DistributorCode = "";
                    consignOrderRequestModel.Latitude = 0;
                    consignOrderRequestModel.Longitude = 0;
                    consignOrderRequestModel.ReserveInfo = "";
                    consignOrderRequestModel.TraceNo = 0;
                    consignOrderRequestModel.TrackId = Guid.NewGuid();
                    consignOrderRequestModel.TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now, false);
                    consignOrderRequestModel.ProvisionId = result.ProvisionId.ToString();
                    consignOrderRequestModel.OrderDetails = ConsignList;
                    consignOrderRequestModel.ApplicationVersion = Constraints.ApplicationVersion;
                    // On any platform other than iOS or Android, TerminalOsType keeps its default
                    // value.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        consignOrderRequestModel.TerminalOsType = TerminalOsType.iOS;
                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        consignOrderRequestModel.TerminalOsType = TerminalOsType.Android;
                    }

                    var resultOrder = await orderManager.Post<ConsignOrderRequestModel>("ConsignOrder", consignOrderRequestModel, Constraints.BaseServiceEndpoint);

                    if (resultOrder != null)
                    {

                        if (resultOrder.Status == 0)
                        {
                            // After the server message is shown, the whole navigation stack is
                            // replaced by a new MasterPage around MainPage.
                            await DisplayAlert(AppResources.warningInfo, resultOrder.Message, AppResources.warningOk);

                            Application.Current.MainPage = new MasterPage(new MainPage());
                        }
                        else
                        {
                            await UIHelper.SetLoading(false, "");
                            // These five codes show the message and then send the user back to
                            // login; the provision branch checks the same set.
                            if (resultOrder.ResponseCode == "USR0001" || resultOrder.ResponseCode == "USR0006" || resultOrder.ResponseCode == "USR0008" || resultOrder.ResponseCode == "USR0009" || resultOrder.ResponseCode == "USR0010")
                            {
                                await DisplayAlert(AppResources.warningInfo, resultOrder.Message, AppResources.warningOk);
                                Application.Current.MainPage = new NavigationPage(new LoginPage());
                            }
                            else if (resultOrder.ResponseCode == "9036")
                            {
                                // Code 9036 switches straight to StorePage with no alert.
                                Application.Current.MainPage = new StorePage();
                            }
                            else
                            {
                                // For any other code, the message is shown and the page stays
                                // open, so the user can tap OK again or cancel.
                                await DisplayAlert(AppResources.warningInfo, resultOrder.Message, AppResources.warningOk);
                            }


                        }

                    }
                    else
                    {
                        await UIHelper.SetLoading(false, "");
                        // A null order response gets the generic connection warning.
                        await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
                    }
                }
                else
                {
                    await UIHelper.SetLoading(false, "");

                    // Here the message is always shown first, and only the listed codes then lead
                    // to login.
                    await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
                    if (result.ResponseCode == "USR0001" || result.ResponseCode == "USR0006" || result.ResponseCode == "USR0008" || result.ResponseCode == "USR0009" || result.ResponseCode == "USR0010")
                    {

                        Application.Current.MainPage = new NavigationPage(new LoginPage());

                    }

                }

            }
            else
            {
                await UIHelper.SetLoading(false, "");

                await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
            }
        }

        async void OnCancelTapped(object sender, EventArgs args)
        {
            // Returns to the previous page; nothing has been sent to the service.
            await Navigation.PopAsync();
        }
    }
}
