/*
 * Shows the first page of a survey as three on/off switches tied to the Availability of the first
 * three items on the model's first page. The constructor sizes the layout from the shared device
 * dimensions, mirrors the view for Arabic, and hides the next arrow until the shared flag for page
 * 0 is set. Toggling any switch sets that flag. OnAppearing loads saved values into the switches,
 * and tapping next writes them back before opening page two with the same model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyPage1 : ContentPage
    {
        /// <summary>
        /// Replaced by the constructor's argument, so the initial instance is only a placeholder.
        /// </summary>
        Models.Survey _surveyModel = new Models.Survey();
        public SurveyPage1(Models.Survey SurveyModel)
        {
            InitializeComponent();
            Utility.Constraints.BackPressFlag = false;
            // The flag lives in shared state, so returning to this page after a toggle shows the
            // arrow straight away.
            if (Utility.Constraints.SurveyNextFlag[0] == false)
                imgNext.IsVisible = false;
            _surveyModel = SurveyModel;
            // Side padding is a fifteenth of the width; for example, a width of 360 gives 24 on
            // each side.
            stkMain.Padding = new Thickness(Utility.Constraints.DeviceWidth / 15, 0, Utility.Constraints.DeviceWidth / 15, 0);
            stkHeader.Padding = new Thickness(0, Utility.Constraints.DeviceHeight / 20, 0, Utility.Constraints.DeviceHeight / 10);
            stkSurvey.Padding = new Thickness(0, 0, 0, Utility.Constraints.DeviceHeight / 10);
            stkSurvey.Spacing = Utility.Constraints.DeviceHeight / 40;
            imgNext.HeightRequest = Utility.Constraints.DeviceHeight / 15.5;
            imgNext.WidthRequest = Utility.Constraints.DeviceHeight / 15.5;
            imgMainPage.HeightRequest = Utility.Constraints.DeviceHeight / 15.5;
            imgMainPage.WidthRequest = Utility.Constraints.DeviceWidth / 3;
            if (Utility.Constraints.Language == "Arabic")
            {
                // Turning the page 180 degrees mirrors the layout, and turning the header, labels
                // and exit image again flips them back so their text still reads normally.
                this.RotateYTo(180);
                stkHeader.RotateYTo(180);
                lblQUAVERIA.RotateYTo(180);
                lblOoredoo.RotateYTo(180);
                lblZain.RotateYTo(180);
                imgMainPage.RotateYTo(180);
                imgMainPage.Source = "exitsurveyArabic.png";
            }
            Utility.UIHelper.SetLoading(false, "");
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Assigning IsToggled raises Toggled when the value changes, so a saved true value
            // also reveals the next arrow.
            if (_surveyModel.Pages[0].Items[0] != null)
            {
                swQUAVERIA.IsToggled = _surveyModel.Pages[0].Items[0].Availability;
            }
            if (_surveyModel.Pages[0].Items[1] != null)
            {
                swOoredoo.IsToggled = _surveyModel.Pages[0].Items[1].Availability;
            }
            if (_surveyModel.Pages[0].Items[2] != null)
            {
                swZain.IsToggled = _surveyModel.Pages[0].Items[2].Availability;
            }
        }
        void OnQUAVERIAToggled(object sender, EventArgs args)
        {
            Utility.Constraints.SurveyNextFlag[0] = true;
            imgNext.IsVisible = true;            
        }
        void OnOoredooToggled(object sender, EventArgs args)
        {
            Utility.Constraints.SurveyNextFlag[0] = true;
            imgNext.IsVisible = true;
        }
        void OnZainToggled(object sender, EventArgs args)
        {
            Utility.Constraints.SurveyNextFlag[0] = true;
            imgNext.IsVisible = true;
        }
        async void OnNextTapped(object sender, EventArgs args)
        {
            _surveyModel.Pages[0].Items[0].Availability = swQUAVERIA.IsToggled;
            _surveyModel.Pages[0].Items[1].Availability = swOoredoo.IsToggled;
            _surveyModel.Pages[0].Items[2].Availability = swZain.IsToggled;
            // Passes the same model instance on, so later pages build on these answers.
            await Navigation.PushModalAsync(new SurveyPage2(_surveyModel));
        }
        async void OnMainPageTapped(object sender, EventArgs args)
        {
            if (await DisplayAlert(SelteFen.Resources.AppResources.warningInfo, SelteFen.Resources.AppResources.warningExitSurvey, SelteFen.Resources.AppResources.warningAccept, SelteFen.Resources.AppResources.warningDecline))
            {
                // Replacing the root page drops the modal survey stack.
                Application.Current.MainPage = new MasterPage(new MainPage());
            }
        }
    }
}
