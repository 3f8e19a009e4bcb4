/*
 * Fourth survey page, where the user enters three prices stored in Pages[3].Items[0], [1] and [2]
 * of a Survey model passed from page to page. The constructor keeps the passed model, sizes
 * controls from the device dimensions and mirrors the layout for Arabic. OnAppearing copies the
 * stored prices into the entries. The three TextChanged handlers filter input by language and set
 * a global flag that shows the next arrow. Back and next both write the entries into the model
 * before navigating, so every page works on the same Survey instance.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelteFen.Utility;
using SelteFen.CustomControls;
using SelteFen.Models;
using SelteFen.Resources;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyPage4 : ContentPage
    {
        /// <summary>
        /// This initial instance is replaced by the constructor argument, so the passed model is
        /// the one read and written.
        /// </summary>
        Survey _surveyModel = new Survey();
        /// <summary>
        /// Runs each time the page shows, including after SurveyPage5 is popped, so the entries
        /// reflect the model. Assigning Text raises the TextChanged handlers when the value
        /// changes, so a restored price also sets the next flag and shows imgNext.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_surveyModel.Pages[3].Items[0] != null)
            {
                entryVIVA.Text = _surveyModel.Pages[3].Items[0].Price;
            }
            if (_surveyModel.Pages[3].Items[1] != null)
            {
                entryOoredoo.Text = _surveyModel.Pages[3].Items[1].Price;
            }
            if (_surveyModel.Pages[3].Items[2] != null)
            {
                entryZain.Text = _surveyModel.Pages[3].Items[2].Price;
            }
        }

        public SurveyPage4(Survey SurveyModel)
		{
            InitializeComponent();
            _surveyModel = SurveyModel;
            // SurveyNextFlag[3] is shared global state. Once any text change on this page sets it,
            // later instances of the page show the next arrow from the start.
            if (!Constraints.SurveyNextFlag[3])
            {
                imgNext.IsVisible = false;
            }

            // Padding is a fraction of the device size. A width of 360 gives 24 units on each
            // side.
            stkMain.Padding = new Thickness(Constraints.DeviceWidth / 15, 0, Constraints.DeviceWidth / 15, 0);
            stkHeader.Padding = new Thickness(0, Constraints.DeviceHeight / 20, 0, Constraints.DeviceHeight / 10);
            stkSurvey.Padding = new Thickness(0, 0, 0, Constraints.DeviceHeight / 10);
            stkSurvey.Spacing = Constraints.DeviceHeight / 40;
            // Icon sides are derived from the height. A height of 620 gives 40 units.
            imgNext.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgNext.WidthRequest = Constraints.DeviceHeight / 15.5;
            imgBack.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgBack.WidthRequest = Constraints.DeviceHeight / 15.5;
            entryOoredoo.WidthRequest = Constraints.DeviceWidth / 2;
            entryVIVA.WidthRequest = Constraints.DeviceWidth / 2;
            entryZain.WidthRequest = Constraints.DeviceWidth / 2;
            imgMainPage.HeightRequest = Constraints.DeviceHeight / 15.5;
            imgMainPage.WidthRequest = Constraints.DeviceWidth / 3;

            // Rotating the page 180 degrees about Y mirrors the whole layout. Rotating the header,
            // entries, labels and image by 180 again cancels that for them, so their text reads
            // normally inside the mirrored order.
            if (Constraints.Language == "Arabic")
            {
                this.RotateYTo(180);
                stkHeader.RotateYTo(180);
                entryOoredoo.HorizontalTextAlignment = TextAlignment.End;
                entryVIVA.HorizontalTextAlignment = TextAlignment.End;
                entryZain.HorizontalTextAlignment = TextAlignment.End;
                entryOoredoo.RotateYTo(180);
                entryVIVA.RotateYTo(180);
                entryZain.RotateYTo(180);
                lblVIVA.RotateYTo(180);
                lblOoredoo.RotateYTo(180);
                lblZain.RotateYTo(180);
                imgMainPage.RotateYTo(180);

                // The exit image has a separate Arabic asset.
                imgMainPage.Source = "exitsurveyArabic.png";
            }
        }
        /// <summary>
        /// The prices are saved into the shared model before popping, so the previous page receives
        /// the current values.
        /// </summary>
        async void OnBackTapped(object sender, EventArgs args)
        {
            _surveyModel.Pages[3].Items[0].Price = entryVIVA.Text;
            _surveyModel.Pages[3].Items[1].Price = entryOoredoo.Text;
            _surveyModel.Pages[3].Items[2].Price = entryZain.Text;
            await Navigation.PopModalAsync();
        }
        async void OnNextTapped(object sender, EventArgs args)
        {
            // Saving before the push hands SurveyPage5 the model with this page's current prices.
            _surveyModel.Pages[3].Items[0].Price = entryVIVA.Text;
            _surveyModel.Pages[3].Items[1].Price = entryOoredoo.Text;
            _surveyModel.Pages[3].Items[2].Price = entryZain.Text;
            await Navigation.PushModalAsync(new SurveyPage5(_surveyModel));
        }
        void VivaTextChanged(object sender, TextChangedEventArgs e)
        {
            // Any change marks the page as started, including clearing a field.
            if (!Constraints.SurveyNextFlag[3])
                Constraints.SurveyNextFlag[3] = true;
            imgNext.IsVisible = true;
            // The handler reads the entry from sender, so the same logic serves each entry it is
            // wired to.
            CustomEntry oEntry = sender as CustomEntry;
            if (!string.IsNullOrEmpty(oEntry.Text))
            {
                if (Constraints.Language == "English")
                {
                    String regString;
                    // Strips non-ASCII first, then anything that is not a letter, digit or decimal
                    // point. So "12.5 KD" becomes "12.5KD": only the space is lost.
                    regString = Regex.Replace(oEntry.Text, @"[^\u0000-\u007F]+", string.Empty);
                    // If every character was non-ASCII, the result is empty. The second pass is
                    // skipped and the entry is cleared.
                    if (!string.IsNullOrEmpty(regString))
                    {
                        regString = Regex.Replace(regString, @"[^a-zA-Z0-9.]", string.Empty);
                    }
                	// Assigning the filtered text raises TextChanged again. The second run finds
                	// nothing to strip and leaves the text as it is, so the updates stop.
                	oEntry.Text = regString;
                }
                if (Constraints.Language == "Arabic")
                {
                    // Arabic input is not limited to ASCII. Only surrogate pairs in these emoji
                    // ranges and symbols from U+2600 to U+26FF are removed, so Arabic letters and
                    // digits remain.
                    string emojiPattern = @"(\uD83C[\uDF00-\uDFFF]|\uD83D[\uDC00-\uDEFF]|[\u2600-\u26FF])";
                    string replacement = @"";
                    Regex emojiRegex = new Regex(emojiPattern);
                    oEntry.Text = emojiRegex.Replace(oEntry.Text, replacement);
                }
            }
        }

        /// <summary>
        /// Same filtering and flag logic as VivaTextChanged, applied to the Ooredoo entry.
        /// </summary>
        void OoredooTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!Constraints.SurveyNextFlag[3])
                Constraints.SurveyNextFlag[3] = true;
            imgNext.IsVisible = true;
            CustomEntry oEntry = sender as CustomEntry;
            if (!string.IsNullOrEmpty(oEntry.Text))
            {
                if (Constraints.Language == "English")
                {
                    String regString;
                    regString = Regex.Replace(oEntry.Text, @"[^\u0000-\u007F]+", string.Empty);
                    if (!string.IsNullOrEmpty(regString))
                    {
                        regString = Regex.Replace(regString, @"[^a-zA-Z0-9.]", string.Empty);
                    }
                    oEntry.Text = regString;
                }
                if (Constraints.Language == "Arabic")
                {
                    string emojiPattern = @"(\uD83C[\uDF00-\uDFFF]|\uD83D[\uDC00-\uDEFF]|[\u2600-\u26FF])";
                    string replacement = @"";
                    Regex emojiRegex = new Regex(emojiPattern);
                    oEntry.Text = emojiRegex.Replace(oEntry.Text, replacement);
                }
            }
        }

        /// <summary>
        /// Same filtering and flag logic as VivaTextChanged, applied to the Zain entry.
        /// </summary>
        void ZainTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!Constraints.SurveyNextFlag[3])
                Constraints.SurveyNextFlag[3] = true;
            imgNext.IsVisible = true;
            CustomEntry oEntry = sender as CustomEntry;
            if (!string.IsNullOrEmpty(oEntry.Text))
            {
                if (Constraints.Language == "English")
                {
                    String regString;
                    regString = Regex.Replace(oEntry.Text, @"[^\u0000-\u007F]+", string.Empty);
                    if (!string.IsNullOrEmpty(regString))
                    {
                        // This pattern has no escapes, so the regular literal matches the same
                        // characters as the verbatim ones above.
                        regString = Regex.Replace(regString, "[^a-zA-Z0-9.]", string.Empty);
                    }
                    oEntry.Text = regString;
                }
                if (Constraints.Language == "Arabic")
                {
                    string emojiPattern = @"(\uD83C[\uDF00-\uDFFF]|\uD83D[\uDC00-\uDEFF]|[\u2600-\u26FF])";
                    string replacement = @"";
                    Regex emojiRegex = new Regex(emojiPattern);
                    oEntry.Text = emojiRegex.Replace(oEntry.Text, replacement);
                }
            }
        }
        /// <summary>
        /// Asks the user to confirm before leaving the survey. Accepting replaces the application's
        /// root page, so the modal survey pages are no longer shown. Declining leaves the page and
        /// the model unchanged.
        /// </summary>
        async void OnMainPageTapped(object sender, EventArgs args)
        {
            if (await DisplayAlert(AppResources.warningInfo, AppResources.warningExitSurvey, AppResources.warningAccept, AppResources.warningDecline))
            {
                Application.Current.MainPage = new MasterPage(new MainPage());
            }
        }

    }
}
