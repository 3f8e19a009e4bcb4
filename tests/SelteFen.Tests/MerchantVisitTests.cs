/*
 * Exercises the merchant visit page and the survey that can follow it, checking both the alerts on
 * the handset and the activity records the backend stores. OpenVisitPage logs in and opens the
 * visit page from the side menu. Submit picks a merchant, submits and answers the confirmation.
 * Answering Cancel records a plain visit, while Ok starts the eight survey pages. The last test
 * posts SetDealerActivity directly to check which merchants a salesman may record against.
 */
using System.Text.Json;
using Android.StandIn;
using Syncfusion.SfAutoComplete.XForms;
using Xamarin.Forms;
using Xunit;

namespace SelteFen.Tests
{
    /// <summary>Merchant visit and the eight-page survey, from the menu's Survey row.</summary>
    public class MerchantVisitTests
    {
        /// <summary>
        /// Logs in without remembering and taps menu row 21. The steps that follow expect the visit
        /// page to be showing.
        /// </summary>
        static Handset OpenVisitPage(Backend backend)
        {
            var phone = backend.LogIn();
            phone.Run("menu");
            phone.Run("tap 21");
            return phone;
        }

        /// <summary>
        /// The answer given to the confirmation alert decides the path: Cancel records the visit
        /// only, Ok opens SurveyPage1. The method returns the screen shown after that answer.
        /// </summary>
        static string Submit(Handset phone, string merchant, string answer)
        {
            phone.Run($"pick picker {merchant}");
            phone.Run("tap imageSubmit");
            return phone.Run($"answer {answer}");
        }

        [Fact]
        public async Task AVisitWithoutTheSurveyIsRecordedAndGoesHome()
        {
            await using var backend = await Backend.Start();
            var phone = OpenVisitPage(backend);

            Assert.Contains("Your visit to Gulf Phones is recorded.", Submit(phone, "Gulf Phones", "Cancel"));
            Assert.Contains("== MainPage ==", phone.Run("answer Ok"));
            var visit = Assert.Single(backend.Store.Activities);
            // A plain visit is stored for ahmed with operation code 985 and an empty ReserveInfo,
            // and Gulf Phones is stored as M102.
            Assert.Equal(("ahmed", "M102", "985", ""), (visit.Salesman, visit.Merchant, visit.OperationCode, visit.ReserveInfo));
        }

        [Fact]
        public async Task ASurveySendsTheAnswersOfItsEightPagesAndIgnoresTheBackKey()
        {
            await using var backend = await Backend.Start();
            var phone = OpenVisitPage(backend);

            Assert.Contains("== SurveyPage1 ==", Submit(phone, "Al Noor Mobile", "Ok"));
            // The back key leaves the survey where it is, on SurveyPage1.
            Assert.Contains("== SurveyPage1 ==", phone.Run("back"));
            // Pages 1 and 2 are filled in, then the back image on page 3 returns to page 2 so the
            // entries typed there can be checked.
            foreach (var command in new[] { "toggle swOoredoo", "tap imgNext", "type entryQUAVERIA 12.5 KD", "type entryZain 9", "tap imgNext",
                "toggle swVIVA", "tap imgBack" })
                phone.Run(command);
            // The space in the typed "12.5 KD" is gone from the field.
            Assert.Contains("[entryQUAVERIA: 12.5KD]", phone.Screen);
            // Back returned to the SurveyPage2 shown before, on top of SurveyPage1.
            Assert.Equal(2, MainThread.Instance.Invoke(() => Application.Current.MainPage.Navigation.ModalStack.Count));
            // Walks through the rest of the pages. The editor text holds quotes and a backslash,
            // so the JSON sent to the service has to carry them escaped.
            foreach (var command in new[] { "tap imgNext", "tap imgNext", "type entryOoredoo 1.5", "tap imgNext", "toggle swZain", "tap imgNext",
                "type entryQUAVERIA 7", "tap imgNext", "toggle swQUAVERIA", "tap imgNext", "type editorCenter Busy \"corner\" shop \\ kiosk", "tap imgNext" })
                phone.Run(command);
            // After the last page this message shows first. Answering Ok then gives the recorded
            // notice, and a second Ok goes home.
            Assert.Contains("Survey request can not be completed.", phone.Screen);
            Assert.Contains("Your survey of Al Noor Mobile is recorded.", phone.Run("answer Ok"));
            Assert.Contains("== MainPage ==", phone.Run("answer Ok"));

            var survey = Assert.Single(backend.Store.Activities);
            Assert.Equal(("M101", "985"), (survey.Merchant, survey.OperationCode));
            // ReserveInfo is a JSON object whose property values, read in order, give the 22
            // answers: Y or N for the switches, and the typed text, or empty where nothing was
            // typed.
            var answers = JsonDocument.Parse(survey.ReserveInfo).RootElement.EnumerateObject().Select(x => x.Value.GetString());
            Assert.Equal(new[] { "N", "Y", "N", "12.5KD", "", "9", "Y", "N", "N", "", "1.5", "", "N", "N", "Y", "7", "", "", "Y", "N", "N", "Busy \"corner\" shop \\ kiosk" }, answers);
        }

        [Fact]
        public async Task ExitAsksAndThenGoesHomeWithoutRecording()
        {
            await using var backend = await Backend.Start();
            var phone = OpenVisitPage(backend);
            Submit(phone, "Gulf Phones", "Ok");
            phone.Run("toggle swZain");
            phone.Run("tap imgNext");

            // Leaving through imgMainPage asks first. Cancel keeps SurveyPage2, and nothing is
            // stored even after Ok.
            Assert.Contains("Navigation from Survey can not be undone.", phone.Run("tap imgMainPage"));
            Assert.Contains("== SurveyPage2 ==", phone.Run("answer Cancel"));
            phone.Run("tap imgMainPage");
            Assert.Contains("== MainPage ==", phone.Run("answer Ok"));
            Assert.Empty(backend.Store.Activities);
        }

        [Fact]
        public async Task AMissingUnknownOrOutOfAreaMerchantGetsThePagesAlert()
        {
            await using var backend = await Backend.Start();
            var phone = OpenVisitPage(backend);

            // Submitting with no merchant picked gives Missing field.
            Assert.Contains("Missing field.", phone.Run("tap imageSubmit"));
            phone.Run("answer Ok");
            // Harbour Kiosk is refused with the out-of-region alert.
            Assert.Contains("You are out of region", Submit(phone, "Harbour Kiosk", "Cancel"));
            phone.Run("answer Ok");
            // The merchant picker cleared.
            MainThread.Instance.Invoke(() => phone.Find<SfAutoComplete>("picker").SelectedItem = null);
            Assert.Contains("Missing field.", phone.Run("tap imageSubmit"));
            phone.Run("answer Ok");
            phone.Run("pick picker Harbour Kiosk");
            // Emptying the cached Merchants setting makes the picked merchant unknown, and the
            // page then asks for a new login.
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("Merchants", "[]");
            Assert.Contains("Log in", phone.Run("tap imageSubmit"));
            // None of the four attempts stored an activity.
            Assert.Empty(backend.Store.Activities);
        }

        [Fact]
        public async Task SetDealerActivityRecordsForTheSalesmansOwnMerchantOnly()
        {
            await using var backend = await Backend.Start();
            // Builds the SetDealerActivity body for sara, in which only the merchant code changes.
            object Request(string merchant) => new
            {
                Username = "sara", Password = "Pass5678", DealerCode = "5002", TerminalCode = "T2002",
                OperationCode = "985", OwnerDealerCode = merchant, ReserveInfo = "{\"a\":\"Y\"}"
            };

            // M101 is the merchant ahmed's survey was recorded against, and sara is refused for it
            // with DLR0062. M201 is accepted with Status 0 and is the only activity stored.
            Assert.Equal("DLR0062", (string)(await backend.Post("SetDealerActivity", Request("M101")))["ResponseCode"]);
            Assert.Equal(0, (int)(await backend.Post("SetDealerActivity", Request("M201")))["Status"]);
            var activity = Assert.Single(backend.Store.Activities);
            Assert.Equal(("sara", "M201", "985", "{\"a\":\"Y\"}"), (activity.Salesman, activity.Merchant, activity.OperationCode, activity.ReserveInfo));
        }
    }
}
