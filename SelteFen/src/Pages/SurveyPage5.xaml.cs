/*
 * Shows the fifth survey page, where three switches record availability for three items in page
 * slot 4 of a survey model shared with the pages before and after it. The constructor sizes the
 * layout from the device dimensions, hides the next arrow until this page's flag is set, and
 * mirrors the page for Arabic. OnAppearing loads the switches from the model. Back and next write
 * the switches into the model, then pop this page or push SurveyPage6 with the same model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfAutoComplete.XForms;
using SelteFen.Resources;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyPage5 : ContentPage
    {
        /// <summary>
        /// The constructor replaces this instance with the caller's model, so changes made here are
        /// seen by every page holding that model.
        /// </summary>
        Models.Survey _surveyModel = new Models.Survey();
        public SurveyPage5(Models.Survey SurveyModel)
        {
            InitializeComponent();  
            _surveyModel = SurveyModel;
            // Slot 4 of the shared flag array belongs to this page, and nothing on it clears the
            // flag, so a page revisited after any toggle shows the arrow at once.
            if (!Utility.Constraints.SurveyNextFlag[4])
            {
                imgNext.IsVisible = false;
            }

            // Side padding is a fifteenth of device width; a 450-wide screen gives 30 on each
            // side.
            stkMain.Padding = new Thickness(Utility.Constraints.DeviceWidth / 15, 0, Utility.Constraints.DeviceWidth / 15, 0);

            stkHeader.Padding = new Thickness(0, Utility.Constraints.DeviceHeight / 20, 0, Utility.Constraints.DeviceHeight / 10);

            stkSurvey.Padding = new Thickness(0, 0, 0, Utility.Constraints.DeviceHeight / 10);
            stkSurvey.Spacing = Utility.Constraints.DeviceHeight / 40;

            imgNext.HeightRequest = Utility.Constraints.DeviceHeight / 15.5;
            imgNext.WidthRequest = Utility.Constraints.DeviceHeight / 15.5;

            imgBack.HeightRequest = Utility.Constraints.DeviceHeight / 15.5;
            imgBack.WidthRequest = Utility.Constraints.DeviceHeight / 15.5;

            imgMainPage.HeightRequest = Utility.Constraints.DeviceHeight / 15.5;
            imgMainPage.WidthRequest = Utility.Constraints.DeviceWidth / 3;



            if (Utility.Constraints.Language == "Arabic")
            {
                // Rotating the page 180 degrees about Y mirrors the layout for right-to-left
                // reading, and rotating the header, labels and exit image again turns their
                // content back the right way round.
                this.RotateYTo(180);
                stkHeader.RotateYTo(180);
                lblVIVA.RotateYTo(180);
                lblOoredoo.RotateYTo(180);
                lblZain.RotateYTo(180);
                imgMainPage.RotateYTo(180);
                imgMainPage.Source = "exitsurveyArabic.png";

            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Items must hold at least three entries or the indexing throws; the null checks only
            // cover empty entries.
            if (_surveyModel.Pages[4].Items[0] != null)
            {
                swVIVA.IsToggled = _surveyModel.Pages[4].Items[0].Availability;
            }
            if (_surveyModel.Pages[4].Items[1] != null)
            {
                swOoredoo.IsToggled = _surveyModel.Pages[4].Items[1].Availability;
            }
            if (_surveyModel.Pages[4].Items[2] != null)
            {
                swZain.IsToggled = _surveyModel.Pages[4].Items[2].Availability;
            }
            
            
        }


        void OnVIVAToggled(object sender, EventArgs args)
        {
            // Toggled fires when the value changes, so loading a stored true in OnAppearing also
            // sets the flag.
            Utility.Constraints.SurveyNextFlag[4] = true;
            imgNext.IsVisible = true;
           
        }
        void OnOoredooToggled(object sender, EventArgs args)
        {
            Utility.Constraints.SurveyNextFlag[4] = true;
            imgNext.IsVisible = true;

        }
        void OnZainToggled(object sender, EventArgs args)
        {
            Utility.Constraints.SurveyNextFlag[4] = true;
            imgNext.IsVisible = true;
           
        }


        async void OnBackTapped(object sender, EventArgs args)
        {
            // Saving before popping lets the earlier page and any later return here see these
            // answers.
            _surveyModel.Pages[4].Items[0].Availability = swVIVA.IsToggled;
            _surveyModel.Pages[4].Items[1].Availability = swOoredoo.IsToggled;
            _surveyModel.Pages[4].Items[2].Availability = swZain.IsToggled;
            await Navigation.PopModalAsync();
             


        }
        async void OnNextTapped(object sender, EventArgs args)
        {
            _surveyModel.Pages[4].Items[0].Availability = swVIVA.IsToggled;
            _surveyModel.Pages[4].Items[1].Availability = swOoredoo.IsToggled;
            _surveyModel.Pages[4].Items[2].Availability = swZain.IsToggled;
            await Navigation.PushModalAsync(new SurveyPage6(_surveyModel));

        }
        async void OnMainPageTapped(object sender, EventArgs args)
        {
                
            // Accepting replaces the main page, which drops the whole modal survey stack;
            // declining leaves the page unchanged.
            if (await DisplayAlert(AppResources.warningInfo, AppResources.warningExitSurvey, AppResources.warningAccept, AppResources.warningDecline))
            {
                Application.Current.MainPage = new MasterPage(new MainPage());
            }

        }
    }
}
