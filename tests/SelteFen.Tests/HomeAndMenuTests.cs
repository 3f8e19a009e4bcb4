using Android.StandIn;
using SelteFen.Utility;
using Xamarin.Forms;
using Xunit;

namespace SelteFen.Tests
{
    /// <summary>Home tiles, the side menu and the pages it opens, language, GPS switch, customer care, feedback, the back key.</summary>
    public class HomeAndMenuTests
    {
        // The menu's code-built rows carry screen numbers: 3 Main Menu … 15 Products … 23 Change Password, 25 Logout.
        const string Settings = "11", Products = "15", CustomerCare = "17", Feedback = "19", Logout = "25";

        /// <summary>
        /// Polls the screen every 100 ms, at most 50 times (about 5 s), until it holds every part.
        /// On timeout it still returns the last screen, so the caller's assertions report the
        /// failure.
        /// </summary>
        static string WaitFor(Handset phone, params string[] parts)
        {
            for (int i = 0; i < 50 && !parts.All(phone.Screen.Contains); i++)
                Thread.Sleep(100);
            return phone.Screen;
        }

        [Fact]
        public async Task HomeTilesAndMenuRowsOpenTheirPages()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();

            // Each tile opens its page; answer Ok and menu row 3 bring the test back to MainPage
            // before the next tile.
            foreach (var (tile, page) in new[] { ("imgOnlineSale", "ConsignOrderNewPage"), ("imgOfflineVoucher", "ReturnConsignOrderPage"), ("imgAutoSync", "ReportsPage"), ("imgOfflineSale", "SaleOrderPage") })
            {
                Assert.Contains($"== {page} ==", phone.Run("tap " + tile));
                phone.Run("answer Ok");
                phone.Run("menu");
                Assert.Contains("== MainPage ==", phone.Run("tap 3"));
            }
            // Open menu rows show as "<number: ...>". Tapping one opens its page and closes the
            // menu, and the loop goes from page to page without returning home in between.
            foreach (var (row, page) in new[] { ("5", "ConsignOrderNewPage"), ("9", "ReturnConsignOrderPage"), (Settings, "ChangeLanguagePage"), ("13", "ReportsPage"), (CustomerCare, "CustomerCarePage"), (Feedback, "FeedbackPage"), ("21", "MerchantVisitPage"), ("3", "MainPage"), ("7", "SaleOrderPage") })
            {
                Assert.Contains("<" + row + ":", phone.Run("menu"));
                var screen = phone.Run("tap " + row);
                Assert.Contains($"== {page} ==", screen);
                Assert.DoesNotContain("-- menu --", screen);
            }

            phone.Run("answer Ok");
            // Products shows a header line and then each product with its amount to three decimals
            // in KWD.
            Assert.Contains("<15: Products>", phone.Run("menu"));
            var products = phone.Run("tap " + Products);
            Assert.Contains("== ProductsPage ==", products);
            Assert.Contains("1. Product Name | Amount", products);
            Assert.Contains("2. Prepaid Card 5 KWD | 5.000 KWD", products);
        }

        [Fact]
        public async Task ArabicIsSavedAppliedAndKeptAfterARestart()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            phone.Run("menu");
            phone.Run("tap " + Settings);
            // Unticking the only ticked language ticks it again.
            Assert.Contains("checkboxEnglish: [x]", phone.Run("toggle checkboxEnglish"));
            // Ticking Arabic unticks English, so one language is ticked at a time.
            Assert.Contains("checkboxEnglish: [ ]", phone.Run("toggle checkboxArabic"));

            // OK saves the language to the settings file and returns home with Arabic labels. The
            // main page and the rltvLayout view are both turned 180 degrees about Y; the main page
            // is read on the main thread.
            var home = phone.Run("tap imgOk");

            Assert.Contains("== MainPage ==", home);
            Assert.Contains("<lblReports: التقارير>", home);
            Assert.Equal("Arabic", backend.Setting("Language"));
            Assert.Equal(180, MainThread.Instance.Invoke(() => Application.Current.MainPage.RotationY));
            Assert.Equal(180, phone.Find<View>("rltvLayout").RotationY);
            Assert.Contains("<15: المنتجات>", phone.Run("menu"));
            // The back key on home asks with Arabic answers, and a fresh boot's login page is in
            // Arabic, so the choice survives a restart.
            Assert.Contains("answers: نعم | لا", phone.Run("back"));
            Assert.Contains("lblRememberMe: تذكرني", backend.Boot().Screen);
        }

        [Fact]
        public async Task GpsSwitchFollowsThePhoneAndOpensItsLocationSettings()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            // With GPS off, the settings page shows Disabled and the switch off, and toggling the
            // switch opens Android's location settings.
            phone.Run("gps off");
            phone.Run("menu");
            var screen = phone.Run("tap " + Settings);
            Assert.Contains("lblGps: Disabled", screen);
            Assert.Contains("swtLocation: switch off", screen);

            Assert.Contains("opened: android.settings.LOCATION_SOURCE_SETTINGS", phone.Run("toggle swtLocation"));
            // The page updates itself when the phone's GPS changes, so the screen is polled until
            // both parts show.
            phone.Run("gps on");
            screen = WaitFor(phone, "lblGps: Enabled", "swtLocation: switch on");

            Assert.Contains("lblGps: Enabled", screen);
            Assert.Contains("swtLocation: switch on", screen);
            // The switch set to the phone's own state opens nothing more.
            Assert.Single(screen.Split('\n'), line => line.StartsWith("opened:"));
        }

        [Fact]
        public async Task CustomerCareDialsTheNumberOnlyWhenAccepted()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            phone.Run("menu");
            phone.Run("tap " + CustomerCare);

            // Element 1 asks before dialling: Cancel opens nothing, and OK opens the dialer with
            // the care number.
            Assert.Contains("Do you want to make Call ?", phone.Run("tap 1"));
            Assert.DoesNotContain("opened:", phone.Run("answer Cancel"));
            phone.Run("tap 1");
            Assert.Contains("opened: android.intent.action.DIAL tel:+905550000000", phone.Run("answer Ok"));
        }

        [Fact]
        public async Task FeedbackNeedsAMerchantAndAComment()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            phone.Run("menu");
            phone.Run("tap " + Feedback);
            // With no merchant and no comment, the end image answers Missing field.
            Assert.Contains("Missing field.", phone.Run("tap imageEnd"));
            phone.Run("answer Ok");
            // Typing in the picker suggests the merchants that start with the text; picking Gulf
            // Phones gives merchant M102, as the stored feedback later shows.
            Assert.Contains("[picker: Gu] suggestions: Gulf Phones selected: ", phone.Run("type picker Gu"));
            phone.Run("pick picker Gulf Phones");

            // Text past 1000 characters raises an alert and is cut to 1000.
            Assert.Contains("Not release more then 4 consecutive mails.", phone.Run("type editorCenter " + new string('a', 1001)));
            phone.Run("answer Ok");
            Assert.Equal(1000, phone.Find<Editor>("editorCenter").Text.Length);
            phone.Run("type editorCenter Good shop, sells well");
            // The success alert shows warningFeedback as the code has it.
            Assert.Contains("Feedback can not be empty.", phone.Run("tap imageEnd"));

            // After OK the app goes home, and the service holds exactly one feedback with the
            // salesman, the merchant code and the comment.
            Assert.Contains("== MainPage ==", phone.Run("answer Ok"));
            var note = Assert.Single(backend.Store.Feedbacks);
            Assert.Equal(("ahmed", "M102", "Good shop, sells well"), (note.Salesman, note.Merchant, note.Comment));
        }

        [Fact]
        public async Task WithNoCachedListsTheOrderPageAsksToLogInAndFeedbackOpensWithNoMerchants()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            // Removes the cached Products and Merchants from the settings file after login. The
            // order page then asks to log in and goes home, while feedback opens with an empty
            // merchant picker.
            backend.Forget("Products", "Merchants");

            Assert.Contains("Log in", phone.Run("tap lblConsignOrder"));
            Assert.Contains("== MainPage ==", phone.Run("answer Ok"));
            phone.Run("menu");
            var screen = phone.Run("tap " + Feedback);
            Assert.Contains("== FeedbackPage ==", screen);
            Assert.Contains("[picker: ] suggestions:  selected: ", screen);
        }

        [Fact]
        public async Task FeedbackAboutAnotherSalesmansMerchantIsRefused()
        {
            await using var backend = await Backend.Start();

            // Sent straight to the service, feedback for M201 is refused with DLR0062 and nothing
            // is stored.
            var answer = await backend.Post("Feedback", new { Username = "ahmed", Password = "Pass1234", DealerCode = "5001", TerminalCode = "T1001", OwnerDealerCode = "M201", Comment = "x" });

            Assert.Equal("DLR0062", (string)answer["ResponseCode"]);
            Assert.Empty(backend.Store.Feedbacks);
        }

        [Fact]
        public async Task BackKeyRebuildsHomeAsksOnHomeAndIsSwallowedOrIgnoredWhereWritten()
        {
            await using var backend = await Backend.Start();
            // BackPressFlag is static and outlives a single test, so it is reset before the first
            // back press.
            Constraints.BackPressFlag = false; // as when the app's process starts
            var phone = backend.Boot();
            // Back on the login page stays there, back on a menu page rebuilds home, and back on
            // home asks whether to stay signed in. Answering YES leaves no further alert.
            Assert.Contains("== LoginPage ==", phone.Run("back"));

            phone = backend.LogIn();
            phone.Run("menu");
            phone.Run("tap " + CustomerCare);
            Assert.Contains("== MainPage ==", phone.Run("back"));
            Assert.Contains("The application will be closed. Do you want to stay signed in?", phone.Run("back"));
            Assert.DoesNotContain("alert:", phone.Run("answer YES"));
            phone.Run("menu");
            phone.Run("tap " + Logout);
            // After logout, back on the forgot-password page leaves that page open.
            phone.Run("tap lblForgetPassword");
            Assert.Contains("== ForgotPasswordPage ==", phone.Run("back"));

            // After a fresh login, back on home followed by NO closes the app.
            phone = backend.LogIn();
            phone.Run("back");
            Assert.Equal("(the app is closed)", phone.Run("answer NO"));
        }
    }
}
