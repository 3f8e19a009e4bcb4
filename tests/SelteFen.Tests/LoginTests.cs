/*
 * Drives the login flow through a Handset and checks two things: the screen text and the values
 * the backend keeps in its settings. Each test starts its own backend with await using, so that
 * backend is disposed when the test ends. Each test then either boots a phone or logs in through
 * the backend helpers. phone.Run takes a command string and returns the screen text that the
 * asserts search. The cases are a refused login, a remembered login across a restart, a stored
 * password at start-up, an out-of-date version and logout.
 */
using Android.StandIn;
using Xunit;

namespace SelteFen.Tests
{
    public class LoginTests
    {
        [Fact]
        public async Task LoginWithAFieldEmptyShowsTheMissingFieldAlert()
        {
            await using var backend = await Backend.Start();
            var phone = backend.Boot();
            // Only the terminal code is filled, so tapping the login image runs into the
            // empty-field check and the page stays on LoginPage.
            phone.Run("type entryTerminalCode T1001");

            var screen = phone.Run("tap imgLogin");

            Assert.Contains("Missing field.", screen);
            Assert.Contains("== LoginPage ==", screen);
        }

        [Fact]
        public async Task WrongPasswordShowsTheServiceMessage()
        {
            await using var backend = await Backend.Start();

            // The who array is given in the order terminal code, teller code, user name, password,
            // the same values the restart test later reads back from the login fields.
            var screen = backend.LogIn(who: new object[] { "T1001", "5001", "ahmed", "wrong" }).Screen;

            Assert.Contains("Terminal code, teller code, user name or password is wrong.", screen);
        }

        [Fact]
        public async Task RememberedLoginGoesHomeAndCachesTheListsWithoutThePassword()
        {
            await using var backend = await Backend.Start();

            var phone = backend.LogIn(remember: true);

            Assert.Contains("== MainPage ==", phone.Screen);
            Assert.Contains("2: ahmed", phone.Run("menu"));
            // UserInfo keeps the user name but a null password. That is why the restart in the
            // next test cannot log in again by itself.
            Assert.Contains("\"Username\":\"ahmed\"", backend.Setting("UserInfo"));
            Assert.Contains("\"Password\":null", backend.Setting("UserInfo"));
            Assert.Contains("Al Noor Mobile", backend.Setting("Merchants"));
            Assert.Contains("Prepaid Cards", backend.Setting("Products"));
            // ParameterDownloadTime holds the local date of the login in yyyy-MM-dd form.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), backend.Setting("ParameterDownloadTime"));
        }

        [Fact]
        public async Task RestartAfterARememberedLoginRunsTheStartUpLoginAndFillsTheLoginPage()
        {
            await using var backend = await Backend.Start();
            backend.LogIn(remember: true);

            // Booting again on the same backend starts from the settings the remembered login
            // wrote.
            var screen = backend.Boot().Screen;

            // The remembered login keeps no password, so the start-up login is refused.
            Assert.Contains("== LoginPage ==", screen);
            Assert.Contains("[entryTerminalCode: T1001]", screen);
            Assert.Contains("[entryTellerCode: 5001]", screen);
            Assert.Contains("[entryUserName: ahmed]", screen);
            Assert.Contains("[entryPassword: ] (Password)", screen);
        }

        [Fact]
        public async Task StartUpLoginWithAStoredPasswordGoesStraightHomeAndStoresTheLoginWithoutIt()
        {
            await using var backend = await Backend.Start();
            // This stored login has the same JSON shape as the remembered one, but with Password
            // filled in, so the start-up login can succeed.
            backend.Settings["UserInfo"] = "{\"Username\":\"ahmed\",\"Password\":\"Pass1234\",\"DealerCode\":\"5001\",\"TerminalCode\":\"T1001\",\"TerminalSerialNumber\":\"T1001\"}";

            Assert.Contains("== MainPage ==", backend.Boot().Screen);
            Assert.Contains("\"Username\":\"ahmed\"", backend.Setting("UserInfo"));
            Assert.Contains("\"Password\":null", backend.Setting("UserInfo"));
        }

        [Fact]
        public async Task OutOfDateAppLeadsToTheStorePageWhichOpensTheStore()
        {
            // Starting the backend with a minimum application version of 2.0 makes the login end
            // on StorePage rather than MainPage.
            await using var backend = await Backend.Start("--MinimumApplicationVersion", "2.0");

            var phone = backend.LogIn();

            Assert.Contains("== StorePage ==", phone.Screen);
            Assert.Contains("opened: https://play.google.com/store/apps/details?id=", phone.Run("tap imgOk"));
        }

        [Fact]
        public async Task LogoutFromTheSideMenuGoesToTheLoginPageAndClearsTheLists()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            // A login without remember leaves UserInfo empty.
            Assert.Equal("", backend.Setting("UserInfo"));
            phone.Run("menu");

            // The numbered tap picks the logout row, so the side menu has to be opened first.
            var screen = phone.Run("tap 25");

            Assert.Contains("== LoginPage ==", screen);
            Assert.Equal("", backend.Setting("Merchants"));
            Assert.Equal("", backend.Setting("Products"));
        }
    }
}
