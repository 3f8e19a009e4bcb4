/*
 * Home page menu that routes each button tap to the consign, sale order, return consign or reports
 * page, turning the shared loading indicator on first. Building it resets shared static session
 * values in Constraints, mirrors the layout for Arabic and sets the iOS title icon. The sale order
 * tap differs from the others: it first posts a physical stock request through the service manager
 * and passes the response to the sale order page. DisplayFunction shows a timeout prompt that can
 * send the user back to login.
 */
using System;
using SelteFen.Localization;
using SelteFen.Models;
using SelteFen.Provider;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// One manager per page instance, typed to the stock response, reused on every sale order
        /// tap.
        /// </summary>
        ServiceManager<GetPhysicalStockResponseModel> manager = new ServiceManager<GetPhysicalStockResponseModel>();
        bool warningFlag = true;
        public MainPage()
        {
            InitializeComponent();

            // These shared values are reset each time the page is constructed, so other code
            // reading Constraints sees them after this page is built.
            Constraints.BackPressFlag = true;
            Constraints.LastTime = 600;
            Constraints.SleepSeconds = 0;

            if (Constraints.Language == "Arabic")
            {
                // A 180 degree Y rotation with zero duration mirrors the layout instantly for
                // right-to-left Arabic.
                rltvLayout.RotateYTo(180, 0, null);
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                // An empty title hides the back button text on pages pushed from here on iOS.
                NavigationPage.SetBackButtonTitle(this, "");

                if (Constraints.Language == "Arabic")
                {
                    NavigationPage.SetTitleIcon(this, "toolbarArabic-44@2x.png");
                }
                else
                {
                    NavigationPage.SetTitleIcon(this, "toolbar-44@2x.png");
                }
            }

            // Clears any loading indicator left on by the previous page; the returned task is not
            // awaited.
            UIHelper.SetLoading(false);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        public async void DisplayFunction(bool flag)
        {
            if (flag)
            {
                // The alert returns true for the accept button and false for decline.
                var action = await DisplayAlert(AppResources.warningInfo, AppResources.warningTimeout, AppResources.warningAccept, AppResources.warningDecline);
                if (!action)
                {
                    // Declining replaces the whole navigation stack with a fresh login page;
                    // accepting leaves the user on this page.
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
            }
            else
            {
                // With flag false only an informational timeout alert with a single button is
                // shown.
                await DisplayAlert(AppResources.warningInfo, AppResources.warningOTPTimeout, AppResources.warningOk);
            }
        }

        async void OnConsignOrder(object sender, EventArgs args)
        {
            // The loading indicator is turned on before the push; this handler never turns it off.
            await SelteFen.Utility.UIHelper.SetLoading(true);
            await Navigation.PushAsync(new ConsignOrderNewPage());
        }

        async void OnSaleOrder(object sender, EventArgs args)
        {
            await SelteFen.Utility.UIHelper.SetLoading(true);

            try
            {
                var request = new GetPhysicalStockRequestModel();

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
                // A new Guid per tap gives each stock request its own track id.
                request.TrackId = Guid.NewGuid();
                request.TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now, false);

                // The sale order page is pushed only after the stock request completes. If the
                // request throws, the exception is caught, no page is pushed and the user is told.
                var result = await manager.Post<GetPhysicalStockRequestModel>("GetPhysicalStock", request, Constraints.BaseServiceEndpoint);

                await Navigation.PushAsync(new SaleOrderPage(result));
            }
            catch (Exception ex)
            {
                // The indicator is turned off before the alert so it does not stay over the
                // dialog.
                await UIHelper.SetLoading(false);
                await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
            }
        }

        async void OnReturnConsignOrder(object sender, EventArgs args)
        {
            await SelteFen.Utility.UIHelper.SetLoading(true);
            await Navigation.PushAsync(new ReturnConsignOrderPage());
        }

        async void OnReport(object sender, EventArgs args)
        {
            await UIHelper.SetLoading(true);
            await Navigation.PushAsync(new ReportsPage());
        }
    }
}
