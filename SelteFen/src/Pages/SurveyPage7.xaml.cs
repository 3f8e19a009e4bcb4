/*
 * Runs the seventh survey page, which has three switches tied to items 0 to 2 of page index 6 in
 * the Survey model passed in from the previous page. The constructor sizes controls from the
 * device dimensions held in Constraints and mirrors the layout for Arabic. OnAppearing loads the
 * stored answers into the switches. Back and next both write the switch states into the model
 * before leaving, so the answers travel with the model to the neighbouring pages. The main-page
 * button replaces the app's root page only after the user confirms.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelteFen.Models;
using SelteFen.Utility;
using SelteFen.Resources;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyPage7 : ContentPage
    {
        //Survey Model
        Survey _surveyModel = new Survey();

        //Object Constructor
        public SurveyPage7(Survey SurveyModel)
        {
            InitializeComponent();
            //Declare Controls Main Data
            _surveyModel = SurveyModel;

            //Remove next button
            if (!Constraints.SurveyNextFlag[6])
                imgNext.IsVisible = false;

            //Set Size for Controls
            stkMain.Padding = new Thickness(Constraints.DeviceWidth / 15, 0, Constraints.DeviceWidth / 15, 0);
            // Sizes scale with device height, so on an 800-unit-tall screen the header gets 40
            // above and 80 below.
            stkHeader.Padding = new Thickness(0, Constraints.DeviceHeight / 20, 0, Constraints.DeviceHeight / 10);
            stkSurvey.Padding = new Thickness(0, 0, 0, Constraints.DeviceHeight / 10);
            stkSurvey.Spacing = Constraints.DeviceHeight / 40;
            // With the same 800-unit height, each square arrow icon is about 51.6 units per side.
            imgNext.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgNext.WidthRequest = Constraints.DeviceHeight / 15.5;
            imgBack.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgBack.WidthRequest = Constraints.DeviceHeight / 15.5;
            imgMainPage.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgMainPage.WidthRequest = Constraints.DeviceWidth / 3;

            //Set Arabic
            if (Constraints.Language == "Arabic")
            {
                // Rotating the whole page mirrors the layout for right-to-left reading. The header
                // and labels are rotated again so their text reads normally instead of backwards.
                this.RotateYTo(180);
                stkHeader.RotateYTo(180);
                lblQUAVERIA.RotateYTo(180);
                lblOoredoo.RotateYTo(180);
                lblZain.RotateYTo(180);
                imgMainPage.RotateYTo(180);

                // The exit image has its own Arabic version instead of being mirrored.
                imgMainPage.Source = "exitsurveyArabic.png";
            }
        }

        //On Appearing
        protected async override void OnAppearing()
        {
            // Index 6 is the zero-based position of this seventh page. Items must hold at least
            // three entries, or these lookups throw.
            base.OnAppearing();
            //Set Values Page 7
            if (_surveyModel.Pages[6].Items[0] != null)
                swQUAVERIA.IsToggled = _surveyModel.Pages[6].Items[0].Availability;
            if (_surveyModel.Pages[6].Items[1] != null)
                swOoredoo.IsToggled = _surveyModel.Pages[6].Items[1].Availability;
            if (_surveyModel.Pages[6].Items[2] != null)
                swZain.IsToggled = _surveyModel.Pages[6].Items[2].Availability;
        }

        //Check Switch Toggled
        void OnQUAVERIAToggled(object sender, EventArgs args)
        {
            //Enable Next Button
            Constraints.SurveyNextFlag[6] = true;
            // The flag lives in the shared Constraints, so if this page is built again the
            // constructor keeps the next arrow visible.
            imgNext.IsVisible = true;
        }

        //Check Switch Toggled
        void OnOoredooToggled(object sender, EventArgs args)
        {
            //Enable Next Button
            Constraints.SurveyNextFlag[6] = true;
            imgNext.IsVisible = true;
        }

        //Check Switch Toggled
        void OnZainToggled(object sender, EventArgs args)
        {
            //Enable Next Button
            Constraints.SurveyNextFlag[6] = true;
            imgNext.IsVisible = true;
        }

        //Go Back Page
        async void OnBackTapped(object sender, EventArgs args)
        {
            //Save Values
            _surveyModel.Pages[6].Items[0].Availability = swQUAVERIA.IsToggled;
            _surveyModel.Pages[6].Items[1].Availability = swOoredoo.IsToggled;
            _surveyModel.Pages[6].Items[2].Availability = swZain.IsToggled;  
            // Going back pops this page, so SurveyPage6 shows again with its answers.
            await Navigation.PopModalAsync();
        }

        //Go Next Page
        async void OnNextTapped(object sender, EventArgs args)
        {
            //Save Values
            _surveyModel.Pages[6].Items[0].Availability = swQUAVERIA.IsToggled;
            // The values are saved before the push so that SurveyPage8 receives the current
            // answers.
            _surveyModel.Pages[6].Items[1].Availability = swOoredoo.IsToggled;
            _surveyModel.Pages[6].Items[2].Availability = swZain.IsToggled;
            //Go Next Page
            await Navigation.PushModalAsync(new SurveyPage8(_surveyModel));
        }

        //Go Main Page
        async void OnMainPageTapped(object sender, EventArgs args)
        {
            //Confirm Exit Survey
            var accepted = await DisplayAlert(AppResources.warningInfo, AppResources.warningExitSurvey, AppResources.warningAccept, AppResources.warningDecline);
            //Go Main Page
            if (accepted == true)
            {
                //Change MainPage
                Application.Current.MainPage = new MasterPage(new MainPage());
            }
        }
    }
}
