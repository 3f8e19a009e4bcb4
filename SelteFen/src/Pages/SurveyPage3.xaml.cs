/*
 * Lets the user mark the availability of three items on the third survey page, each with its own
 * switch. The page takes a Survey model from the previous page, loads the switch states from
 * Pages[2].Items[0..2] when it appears, and writes them back before navigating back or forward.
 * SurveyPage4 receives the same model. A shared static flag, Constraints.SurveyNextFlag[2],
 * controls whether the Next image shows. It is set by toggling any switch and is remembered across
 * visits.
 */
using System;
using SelteFen.Models;
using SelteFen.Localization;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelteFen.Resources;

namespace SelteFen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SurveyPage3 : ContentPage
	{
        Survey _surveyModel = new Survey();

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Each switch is restored only when its item exists. Setting IsToggled to a new value
            // raises Toggled, so restoring an enabled item also sets the Next flag.
            if (_surveyModel.Pages[2].Items[0] != null)
                swVIVA.IsToggled = _surveyModel.Pages[2].Items[0].Availability;
            if (_surveyModel.Pages[2].Items[1] != null)
                swOoredoo.IsToggled = _surveyModel.Pages[2].Items[1].Availability;
            if (_surveyModel.Pages[2].Items[2] != null)
                swZain.IsToggled = _surveyModel.Pages[2].Items[2].Availability;
        }

        public SurveyPage3 (Survey SurveyModel)
		{
			InitializeComponent ();
            _surveyModel = SurveyModel;
            // Next stays hidden until a switch has been toggled on this page, now or on an earlier
            // visit.
            if (!Constraints.SurveyNextFlag[2])
                imgNext.IsVisible = false;
            // Sizes scale with the device. For example, a width of 360 gives 24 of side padding.
            stkMain.Padding = new Thickness(Constraints.DeviceWidth / 15, 0, Constraints.DeviceWidth / 15, 0);
            stkHeader.Padding = new Thickness(0, Constraints.DeviceHeight / 20, 0, Constraints.DeviceHeight / 10);
            stkSurvey.Padding = new Thickness(0, 0, 0, Constraints.DeviceHeight / 10);
            stkSurvey.Spacing = Constraints.DeviceHeight / 40;
            // For example, a height of 620 gives 620 / 15.5 = 40 for each navigation image.
            imgNext.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgNext.WidthRequest = Constraints.DeviceHeight / 15.5;
            imgBack.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgBack.WidthRequest = Constraints.DeviceHeight / 15.5;
            imgMainPage.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgMainPage.WidthRequest = Constraints.DeviceWidth / 3;
            if (Constraints.Language == "Arabic")
            {
                // Rotating the page mirrors the layout for right-to-left reading. The header and
                // labels are rotated again so their text is not shown mirrored.
                this.RotateYTo(180);
                stkHeader.RotateYTo(180);
                lblVIVA.RotateYTo(180);
                lblOoredoo.RotateYTo(180);
                lblZain.RotateYTo(180);
                imgMainPage.RotateYTo(180);
                imgMainPage.Source = "exitsurveyArabic.png";
            }
            
        }

        void OnVIVAToggled(object sender, EventArgs args)
        {
            Constraints.SurveyNextFlag[2] = true;
            imgNext.IsVisible = true;
        }
        void OnOoredooToggled(object sender, EventArgs args)
        {
            Constraints.SurveyNextFlag[2] = true;
            imgNext.IsVisible = true;
        }
        void OnZainToggled(object sender, EventArgs args)
        {
            Constraints.SurveyNextFlag[2] = true;
            imgNext.IsVisible = true;
        }
        async void OnBackTapped(object sender, EventArgs args)
        {
            // The switch states are saved into the model before leaving, so they are kept in both
            // directions.
            _surveyModel.Pages[2].Items[0].Availability = swVIVA.IsToggled;
            _surveyModel.Pages[2].Items[1].Availability = swOoredoo.IsToggled;
            _surveyModel.Pages[2].Items[2].Availability = swZain.IsToggled;
            await Navigation.PopModalAsync();
        }
        async void OnNextTapped(object sender, EventArgs args)
        {
            _surveyModel.Pages[2].Items[0].Availability = swVIVA.IsToggled;
            _surveyModel.Pages[2].Items[1].Availability = swOoredoo.IsToggled;
            _surveyModel.Pages[2].Items[2].Availability = swZain.IsToggled;
            await Navigation.PushModalAsync(new SurveyPage4(_surveyModel));
        }

        async void OnMainPageTapped(object sender, EventArgs args)
        {
            // Only accepting the warning replaces the app's root page and ends the survey.
            if (await DisplayAlert(AppResources.warningInfo, AppResources.warningExitSurvey, AppResources.warningAccept, AppResources.warningDecline))
                App.Current.MainPage = new MasterPage(new MainPage());
            
        }
    }
}
