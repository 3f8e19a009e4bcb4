/*
 * Sets up the customer care screen, sizing its layout from device dimensions, showing the app
 * version and mirroring it for Arabic; a call tap dials only after the user confirms.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelteFen.Utility;
using SelteFen.Resources;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerCarePage : ContentPage
    {
        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        public CustomerCarePage()
        {
            InitializeComponent();
            // Padding scales with the screen: on a 400×700 device it is 40, 100, 40, 0.
            stkTop.Padding = new Thickness(Constraints.DeviceWidth / 10, Constraints.DeviceHeight / 7, Constraints.DeviceWidth / 10, 0);
            stkTop.Spacing = Constraints.DeviceHeight / 17;

            lblVersion.Text = AppResources.warningAppVersion + ": " + Constraints.ApplicationVersion;

            if (Constraints.Language == "Arabic")
            {
                // A 180° Y rotation mirrors the page for right-to-left reading.
                this.RotateYTo(180);
            }
            UIHelper.SetLoading(false);
        }

        async void OnCallTapped(object sender, EventArgs args)
        {
            // Dialing happens only when the accept button is chosen.
            if (await DisplayAlert(AppResources.warningInfo, AppResources.warningCallQuestion, AppResources.warningAccept, AppResources.warningDecline))
            {
                DependencyService.Get<CustomDependency.IDialer>().Dial("+905550000000");
            }
        }
    }
}
