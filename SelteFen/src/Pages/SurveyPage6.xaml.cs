/*
 * Collects three price answers for the sixth survey page (index 5 of the Survey's Pages) and moves
 * between the survey pages. The constructor stores the Survey it receives, sizes the layout from
 * the screen size and mirrors the view for Arabic. OnAppearing copies the stored prices into the
 * entries, and the text-changed handlers filter what is typed. Back and Next write the entries
 * into the same Survey before leaving, so earlier and later pages share one set of answers. The
 * main-page button asks first, then swaps the app's root page.
 */
using System;
using System.Text.RegularExpressions;
using SelteFen.Models;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyPage6 : ContentPage
    {
        /// <summary>
        /// The default instance is replaced in the constructor, so OnAppearing, which runs later,
        /// reads the Survey passed in by the previous page.
        /// </summary>
        Survey _surveyModel = new Survey();
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, after the constructor, so returning to this page
            // refills the entries from the shared survey model. Items 0–2 map to QUAVERIA, Ooredoo
            // and Zain, in that order.
            if (_surveyModel.Pages[5].Items[0] != null)
            {
                entryQUAVERIA.Text = _surveyModel.Pages[5].Items[0].Price;
            }
            if (_surveyModel.Pages[5].Items[1] != null)
            {
                entryOoredoo.Text = _surveyModel.Pages[5].Items[1].Price;
            }
            if (_surveyModel.Pages[5].Items[2] != null)
            {
                entryZain.Text = _surveyModel.Pages[5].Items[2].Price;
            }
        }
        public SurveyPage6(Survey SurveyModel)
        {
            InitializeComponent();

            _surveyModel = SurveyModel;

            // The flag is set by any edit on this page and read here, so Next is hidden until the
            // page has been edited once.
            if (Constraints.SurveyNextFlag[5] == false)
                imgNext.IsVisible = false;
            //set Constraints 
            stkMain.Padding = new Thickness(Constraints.DeviceWidth / 15, 0, Constraints.DeviceWidth / 15, 0);
            // Spacing scales with the screen. On a 360 by 640 device the sides get 24, and the
            // header gets 32 above and 64 below.
            stkHeader.Padding = new Thickness(0, Constraints.DeviceHeight / 20, 0, Constraints.DeviceHeight / 10);
            stkSurvey.Padding = new Thickness(0, 0, 0, Constraints.DeviceHeight / 10);
            // With a height of 640, the gap between survey rows is 16 and the bottom padding is
            // 64.
            stkSurvey.Spacing = Constraints.DeviceHeight / 40;

            // The images are square and sized from height alone, so 640 / 15.5 gives about 41.3 on
            // each side.
            imgNext.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgNext.WidthRequest = Constraints.DeviceHeight / 15.5;
            imgBack.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgBack.WidthRequest = Constraints.DeviceHeight / 15.5;
            // Each price entry takes half the width, so 180 on a 360-wide screen.
            entryOoredoo.WidthRequest = Constraints.DeviceWidth / 2;
            entryQUAVERIA.WidthRequest = Constraints.DeviceWidth / 2;
            entryZain.WidthRequest = Constraints.DeviceWidth / 2;

            imgMainPage.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgMainPage.WidthRequest = Constraints.DeviceWidth / 3;

            // Turning the page 180° about the Y axis mirrors the whole layout for right-to-left
            // reading. The header, entries, labels and image are turned back by the same amount so
            // their content is not shown reversed. A duration of 0 applies each turn at once.
            if (Constraints.Language == "Arabic")
            {
                this.RotateYTo(180, 0, null);
                stkHeader.RotateYTo(180, 0, null);

                // End alignment keeps the typed text on the right edge once the entries are
                // mirrored.
                entryOoredoo.HorizontalTextAlignment = TextAlignment.End;
                entryQUAVERIA.HorizontalTextAlignment = TextAlignment.End;
                entryZain.HorizontalTextAlignment = TextAlignment.End;

                entryOoredoo.RotateYTo(180, 0, null);
                entryQUAVERIA.RotateYTo(180, 0, null);
                entryZain.RotateYTo(180, 0, null);

                lblQUAVERIA.RotateYTo(180, 0, null);
                lblOoredoo.RotateYTo(180, 0, null);
                lblZain.RotateYTo(180, 0, null);

                // adjust the image Main Page in case ARABIC language
                imgMainPage.RotateYTo(180, 0, null);
                // The Arabic exit image replaces the default one.
                imgMainPage.Source = "exitsurveyArabic.png";
            }
        }

        private async void OnBackTapped(object sender, EventArgs args)
        {
            // The entries are saved before popping so the answers survive going back and forward
            // again.
            _surveyModel.Pages[5].Items[0].Price = entryQUAVERIA.Text;
            _surveyModel.Pages[5].Items[1].Price = entryOoredoo.Text;
            _surveyModel.Pages[5].Items[2].Price = entryZain.Text;
            // Back pops this page, so SurveyPage5 shows again with its answers.
            await Navigation.PopModalAsync();
        }
        private async void OnNextTapped(object sender, EventArgs args)
        {
            _surveyModel.Pages[5].Items[0].Price = entryQUAVERIA.Text;
            _surveyModel.Pages[5].Items[1].Price = entryOoredoo.Text;
            _surveyModel.Pages[5].Items[2].Price = entryZain.Text;
            // The same Survey instance goes on to SurveyPage7, which keeps every answer in one
            // object.
            await Navigation.PushModalAsync(new SurveyPage7(_surveyModel));
        }
        void QuaveriaTextChanged(object sender, TextChangedEventArgs e)
        {
            // Every change sets the flag, including deleting text, so Next stays visible once the
            // field has been edited.
            Constraints.SurveyNextFlag[5] = true;
            imgNext.IsVisible = true;
            CustomControls.CustomEntry entry = sender as CustomControls.CustomEntry;
            // An empty or cleared entry skips filtering and keeps its empty text.
            if (!string.IsNullOrEmpty(entry.Text))
            {
                if (Constraints.Language == "English")
                {
                    // English input is cut to ASCII first, then to letters, digits and the decimal
                    // point. For example, "12.5 JD" becomes "12.5JD", so spaces cannot be entered.
                    var filteredText = Regex.Replace(entry.Text, @"[^\u0000-\u007F]+", string.Empty);
                    // If stripping non-ASCII leaves nothing, as with Arabic-Indic digits typed in
                    // English mode, the entry becomes empty.
                    if (!string.IsNullOrEmpty(filteredText))
                    {
                        filteredText = Regex.Replace(filteredText, "[^a-zA-Z0-9.]", "");
                    }
                    // Writing the filtered text back changes the entry itself. Filtering it a
                    // second time gives the same text.
                    entry.Text = filteredText;
                }
                // disable emoji in Arabic
                if (Constraints.Language == "Arabic")
                {
                    var filteredText = Regex.Replace(entry.Text, @"(\uD83C[\uDF00-\uDFFF])|(\uD83D[\uDC00-\uDEFF])|[\u2600-\u26FF]", string.Empty);
                    entry.Text = filteredText;
                }

            }
        }
        /// <summary>
        /// Behaves the same as the QUAVERIA handler, but for the Ooredoo entry.
        /// </summary>
        void OoredooTextChanged(object sender, TextChangedEventArgs e)
        {
            Constraints.SurveyNextFlag[5] = true;
            imgNext.IsVisible = true;
            CustomControls.CustomEntry entry = sender as CustomControls.CustomEntry;
            if (!string.IsNullOrEmpty(entry.Text))
            {
                if (Constraints.Language == "English")
                {
                    var filteredText = Regex.Replace(entry.Text, @"[^\u0000-\u007F]+", string.Empty);
                    if (!string.IsNullOrEmpty(filteredText))
                    {
                        filteredText = Regex.Replace(filteredText, "[^a-zA-Z0-9.]", "");
                    }
                    entry.Text = filteredText;
                }
                // disable emoji in Arabic
                if (Constraints.Language == "Arabic")
                {
                    var filteredText = Regex.Replace(entry.Text, @"(\uD83C[\uDF00-\uDFFF])|(\uD83D[\uDC00-\uDEFF])|[\u2600-\u26FF]", string.Empty);
                    entry.Text = filteredText;
                }
            }
        }
        /// <summary>
        /// Behaves the same as the QUAVERIA handler, but for the Zain entry.
        /// </summary>
        void ZainTextChanged(object sender, TextChangedEventArgs e)
        {
            Constraints.SurveyNextFlag[5] = true;
            imgNext.IsVisible = true;
            CustomControls.CustomEntry entry = sender as CustomControls.CustomEntry;
            if (!string.IsNullOrEmpty(entry.Text))
            {
                if (Constraints.Language == "English")
                {
                    var filteredText = Regex.Replace(entry.Text, @"[^\u0000-\u007F]+", string.Empty);
                    if (!string.IsNullOrEmpty(filteredText))
                    {
                        filteredText = Regex.Replace(filteredText, "[^a-zA-Z0-9.]", "");
                    }
                    entry.Text = filteredText;
                }
                // disable emoji in Arabic
                if (Constraints.Language == "Arabic")
                {
                    var filteredText = Regex.Replace(entry.Text, @"(\uD83C[\uDF00-\uDFFF])|(\uD83D[\uDC00-\uDEFF])|[\u2600-\u26FF]", string.Empty);
                    entry.Text = filteredText;
                }
            }
        }

        // ask before leaving the survey and go back to the main page
        private async void OnMainPageTapped(object sender, EventArgs args)
        {
            // DisplayAlert returns true only when the accept button is chosen.
            var accepted = await DisplayAlert(SelteFen.Resources.AppResources.warningInfo, SelteFen.Resources.AppResources.warningExitSurvey, SelteFen.Resources.AppResources.warningAccept, SelteFen.Resources.AppResources.warningDecline);
            if (accepted == true)
            {
                // Replacing the root page leaves the survey pages behind instead of popping them
                // one by one.
                Application.Current.MainPage = new MasterPage(new MainPage());
            }
        }
    }
}
