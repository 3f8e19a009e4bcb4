/*
 * Shows the second survey page, where three prices are typed into entries and kept in
 * Pages[1].Items[0..2] of a Survey instance passed in by the previous page. The constructor sizes
 * controls from the device dimensions and mirrors the layout for Arabic, and OnAppearing loads the
 * stored prices into the entries. Each entry's TextChanged handler filters input by language and
 * marks the page as started through Constraints.SurveyNextFlag[1], which shows the next arrow.
 * Back and next copy the entry texts into the same Survey object before popping or pushing
 * SurveyPage3, so the pages all edit one shared model.
 */
using System;
using System.Text.RegularExpressions;
using SelteFen.Models;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyPage2 : ContentPage
    {
        /// <summary>
        /// Runs each time the page becomes visible, including after SurveyPage3 is popped, so the
        /// entries are reloaded from the shared model. Items needs at least three elements, and a
        /// null item leaves its entry unchanged. A new non-empty price raises the entries'
        /// TextChanged handlers, which set the next flag.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (_surveyModel.Pages[1].Items[0] != null)
            {
                entryQUAVERIA.Text = _surveyModel.Pages[1].Items[0].Price;
            }

            if (_surveyModel.Pages[1].Items[1] != null)
            {
                entryOoredoo.Text = _surveyModel.Pages[1].Items[1].Price;
            }

            if (_surveyModel.Pages[1].Items[2] != null)
            {
                entryZain.Text = _surveyModel.Pages[1].Items[2].Price;
            }
        }
        /// <summary>
        /// Replaced in the constructor by the caller's Survey, so edits made here reach the other
        /// pages that hold that same instance.
        /// </summary>
        Survey _surveyModel = new Survey();
        public SurveyPage2(Survey SurveyModel)
        {
            InitializeComponent();
            _surveyModel = SurveyModel;
            // Index 1 belongs to this page. The arrow stays hidden until an entry has been
            // changed, either now or on an earlier visit.
            if (!Constraints.SurveyNextFlag[1])
            {
                imgNext.IsVisible = false;
            }
            // Sizes are fractions of the device size. For example, a width of 360 gives side
            // padding of 24 and entries 180 wide.
            stkMain.Padding = new Thickness(Constraints.DeviceWidth / 15, 0, Constraints.DeviceWidth / 15, 0);
            stkHeader.Padding = new Thickness(0, Constraints.DeviceHeight / 20, 0, Constraints.DeviceHeight / 10);
            stkSurvey.Padding = new Thickness(0, 0, 0, Constraints.DeviceHeight / 10);
            stkSurvey.Spacing = Constraints.DeviceHeight/40;
            imgNext.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgNext.WidthRequest = Constraints.DeviceHeight / 15.5;
            imgBack.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgBack.WidthRequest = Constraints.DeviceHeight / 15.5;
            entryOoredoo.WidthRequest = Constraints.DeviceWidth / 2;
            entryQUAVERIA.WidthRequest = Constraints.DeviceWidth / 2;
            entryZain.WidthRequest = Constraints.DeviceWidth / 2;
            imgMainPage.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgMainPage.WidthRequest = Constraints.DeviceWidth / 3;
            if(Constraints.Language=="Arabic")
            {
                // Rotating the page 180 degrees about Y mirrors the layout for right-to-left
                // reading. The header, entries, labels and exit image are rotated again so their
                // own content is not shown backwards.
                this.RotateYTo(180, 0); stkHeader.RotateYTo(180, 0);
                entryOoredoo.HorizontalTextAlignment = TextAlignment.End;
                entryQUAVERIA.HorizontalTextAlignment = TextAlignment.End;
                entryZain.HorizontalTextAlignment = TextAlignment.End;
                entryOoredoo.RotateYTo(180, 0);
                entryQUAVERIA.RotateYTo(180, 0);
                entryZain.RotateYTo(180, 0);
                lblQUAVERIA.RotateYTo(180, 0);
                lblOoredoo.RotateYTo(180, 0);
                lblZain.RotateYTo(180, 0);
                imgMainPage.RotateYTo(180, 0);
                imgMainPage.Source = "exitsurveyArabic.png";
            }
        }


        /// <summary>
        /// Copies the entries into the survey before leaving so that the page shown next sees the
        /// current prices; Items 0–2 must be non-null here.
        /// </summary>
        private async void OnBackTapped(object sender, EventArgs args)
        {
            _surveyModel.Pages[1].Items[0].Price = entryQUAVERIA.Text;
            _surveyModel.Pages[1].Items[1].Price = entryOoredoo.Text;
            _surveyModel.Pages[1].Items[2].Price = entryZain.Text;
            await Navigation.PopModalAsync();
        }

        private async void OnNextTapped(object sender, EventArgs args)
        {
            // Saves before pushing so SurveyPage3 receives the current prices in the same model.
            _surveyModel.Pages[1].Items[0].Price = entryQUAVERIA.Text;
            _surveyModel.Pages[1].Items[1].Price = entryOoredoo.Text;
            _surveyModel.Pages[1].Items[2].Price = entryZain.Text;
            await Navigation.PushModalAsync(new SurveyPage3(_surveyModel));
        }

        /// <summary>
        /// Any change, including clearing the field, marks this page as started and shows the next
        /// arrow. The cast assumes the sender is a CustomEntry.
        /// </summary>
        private void QuaveriaTextChanged(object sender, TextChangedEventArgs e)
        {
            Constraints.SurveyNextFlag[1] = true;
            imgNext.IsVisible = true;
            CustomControls.CustomEntry txt = sender as CustomControls.CustomEntry;
            if (!string.IsNullOrEmpty(txt.Text))
            {
                if (Constraints.Language == "English")
                {
                    // English mode first strips every non-ASCII run, then keeps only ASCII letters,
                    // digits and the decimal point, so "12.5" stays and a space cannot be typed.
                    // Setting txt.Text raises TextChanged again; the second pass finds
                    // nothing to remove, so the recursion stops after one more call.
                    string filteredText = Regex.Replace(txt.Text, @"[^\u0000-\u007F]+", "");
                    if (!string.IsNullOrEmpty(filteredText))
                    { filteredText = Regex.Replace(filteredText, @"[^a-zA-Z0-9.]", ""); }
                    txt.Text = filteredText;

                }
                if (Constraints.Language == "Arabic")
                {
                    // Arabic mode keeps letters of any script and only deletes the surrogate pairs
                    // and the U+2600–U+26FF range matched by the pattern. Assigning the result
                    // raises TextChanged once more, and that pass has nothing left to remove.
                    string filteredText = Regex.Replace(txt.Text, @"\uD83C[\uDF00-\uDFFF]|\uD83D[\uDC00-\uDEFF]|[\u2600-\u26FF]", "");
                    txt.Text = filteredText;

                }
            }
        }

        /// <summary>
        /// Same filtering and flagging as QuaveriaTextChanged, applied to the second item's entry.
        /// </summary>
        private void OoredooTextChanged(object sender, TextChangedEventArgs e)
        {
            Constraints.SurveyNextFlag[1] = true;
            imgNext.IsVisible = true;
            CustomControls.CustomEntry txt = sender as CustomControls.CustomEntry;
            if (!string.IsNullOrEmpty(txt.Text))
            {
                if (Constraints.Language == "English")
                {
                    string filteredText = Regex.Replace(txt.Text, @"[^\u0000-\u007F]+", "");
                    if (!string.IsNullOrEmpty(filteredText))
                    { filteredText = Regex.Replace(filteredText, @"[^a-zA-Z0-9.]", ""); }
                    txt.Text = filteredText;

                }
                if (Constraints.Language == "Arabic")
                {
                    string filteredText = Regex.Replace(txt.Text, @"\uD83C[\uDF00-\uDFFF]|\uD83D[\uDC00-\uDEFF]|[\u2600-\u26FF]", "");
                    txt.Text = filteredText;

                }
            }
        }

        /// <summary>
        /// Same filtering and flagging as QuaveriaTextChanged, applied to the third item's entry.
        /// </summary>
        private void ZainTextChanged(object sender, TextChangedEventArgs e)
        {
            Constraints.SurveyNextFlag[1] = true;
            imgNext.IsVisible = true;
            CustomControls.CustomEntry txt = sender as CustomControls.CustomEntry;
            if (!string.IsNullOrEmpty(txt.Text))
            {
                if (Constraints.Language == "English")
                {
                    string filteredText = Regex.Replace(txt.Text, @"[^\u0000-\u007F]+", "");
                    if (!string.IsNullOrEmpty(filteredText))
                    { filteredText = Regex.Replace(filteredText, @"[^a-zA-Z0-9.]", ""); }
                    txt.Text = filteredText;

                }
                if (Constraints.Language == "Arabic")
                {
                    string filteredText = Regex.Replace(txt.Text, @"\uD83C[\uDF00-\uDFFF]|\uD83D[\uDC00-\uDEFF]|[\u2600-\u26FF]", "");
                    txt.Text = filteredText;

                }
            }
        }

        private async void OnMainPageTapped(object sender, EventArgs args)
        {
            // DisplayAlert returns true when the accept button is chosen. Replacing MainPage drops
            // this modal stack, and no prices are copied into the model first.
            if (await this.DisplayAlert(AppResources.warningInfo, AppResources.warningExitSurvey, AppResources.warningAccept, AppResources.warningDecline))
            {
            Application.Current.MainPage = new MasterPage(new MainPage());
            }
        }

    }
}
