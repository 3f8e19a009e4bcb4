/*
 * Covers the forgotten-password flow, the one-time password rules of the ForgotPassword service,
 * and changing the password from the side menu. Handset tests go through the pages. Login and
 * Reset build request bodies that are posted straight to the backend, to check which password the
 * service accepts afterwards. AskForACode is the shared start: it boots a phone, opens the
 * forgot-password page and asks for a code, leaving the alert that answers the request on screen.
 * Backend.Store exposes the issued codes and the salesmen's stored passwords, so the tests read
 * and compare them directly.
 */
using Android.StandIn;
using SelteFen.Utility;
using Xunit;

namespace SelteFen.Tests
{
    public class PasswordTests
    {
        /// <summary>
        /// A login body for ahmed at terminal T1001 and teller 5001. The service answers a refused
        /// login with ResponseCode USR0001 and an accepted one with Status 0.
        /// </summary>
        static object Login(string password) => new { Username = "ahmed", Password = password, DealerCode = "5001", TerminalCode = "T1001", ApplicationVersion = "1.0" };

        /// <summary>
        /// A ForgotPassword body that always sets New1234, with only the one-time code varying.
        /// </summary>
        static object Reset(string code) => new { Username = "ahmed", DealerCode = "5001", OneTimePassword = code, NewPassword = "New1234" };

        /// <summary>From the login page's forgot-password label, asks for a one-time password.</summary>
        static Handset AskForACode(Backend backend, string phoneNumber = "96550000001")
        {
            // The default phone number is the one accepted for ahmed; the wrong-number test passes
            // another.
            var phone = backend.Boot();
            phone.Run("tap lblForgetPassword");
            phone.Run("type entryTellerCode 5001");
            phone.Run("type entryUserName ahmed");
            phone.Run("type entryPhoneNumber " + phoneNumber);
            phone.Run("tap imgOk");
            return phone;
        }

        [Fact]
        public async Task AForgottenPasswordIsSetWithTheTextedCodeAndTheNewOneLogsIn()
        {
            await using var backend = await Backend.Start();
            var phone = AskForACode(backend);
            Assert.Contains("OTP has been sent!", phone.Screen);
            Assert.Contains("== CreatePasswordPage ==", phone.Run("answer Ok"));
            // The issued code is read from the store, keyed by user name.
            phone.Run("type entryVerificationCode " + backend.Store.Otps["ahmed"].Code);
            phone.Run("type entryPassword New1234");
            phone.Run("type entryRePassword New1234");

            Assert.Contains("Your password is set.", phone.Run("tap imgOk"));
            Assert.Contains("== LoginPage ==", phone.Run("answer Ok"));
            // After the reset, the old Pass1234 is refused with USR0001, and the new password logs
            // in through the pages.
            Assert.Equal("USR0001", (string)(await backend.Post("login", Login("Pass1234")))["ResponseCode"]);
            Assert.Contains("== MainPage ==", backend.LogIn(who: new object[] { "T1001", "5001", "ahmed", "New1234" }).Screen);
        }

        [Fact]
        public async Task TheTimeAsleepOnTheCodePageCountsInWholeSeconds()
        {
            await using var backend = await Backend.Start();
            var phone = AskForACode(backend);
            phone.Run("answer Ok");
            phone.Run("sleep");
            // An hour, a minute and a half asleep.
            Constraints.SleepTime = DateTime.Now.AddSeconds(-3690);

            phone.Run("resume");

            // SleepSeconds counts whole seconds, so the 3690 seconds set back, plus the moments
            // the test itself takes, lands between 3690 and 3692.
            Assert.InRange(Constraints.SleepSeconds, 3690, 3692);
        }

        [Fact]
        public async Task AWrongPhoneNumberGetsTheServiceMessageAndNoCode()
        {
            await using var backend = await Backend.Start();

            // 96550000002 is not ahmed's number, so no code is issued and the page stays on
            // ForgotPasswordPage.
            var screen = AskForACode(backend, "96550000002").Screen;

            Assert.Contains("Teller code, user name and phone number do not match.", screen);
            Assert.Contains("== ForgotPasswordPage ==", screen);
            Assert.Empty(backend.Store.Otps);
        }

        [Fact]
        public async Task CreatePasswordPageRefusesMissingFieldsDifferingPasswordsAndAWrongCode()
        {
            await using var backend = await Backend.Start();
            var phone = AskForACode(backend);
            phone.Run("answer Ok");

            // Only the new password is typed, so the empty confirmation and code fields give
            // Missing field.
            phone.Run("type entryPassword New1234");
            Assert.Contains("Missing field.", phone.Run("tap imgOk"));
            phone.Run("answer Ok");
            // New12345 differs from New1234 by one character, which is enough for the mismatch
            // alert.
            phone.Run("type entryRePassword New12345");
            Assert.Contains("Password does not match.", phone.Run("tap imgOk"));
            phone.Run("answer Ok");
            phone.Run("type entryRePassword New1234");
            // The x in front makes the code wrong. The stored password stays Pass1234.
            phone.Run("type entryVerificationCode x" + backend.Store.Otps["ahmed"].Code);
            Assert.Contains("OTP code is invalid or expired. Please try again.", phone.Run("tap imgOk"));
            Assert.Equal("Pass1234", backend.Store.Data.Salesmen[0].Password);
        }

        [Fact]
        public async Task AOneTimePasswordSetsThePasswordOnceAndOnlyWhileLive()
        {
            await using var backend = await Backend.Start();
            // Before any code is issued, a reset is answered with USR0021.
            Assert.Equal("USR0021", (string)(await backend.Post("ForgotPassword", Reset("123456")))["ResponseCode"]);
            await backend.Post("CreateOTP", new { Username = "ahmed", DealerCode = "5001", Msisdn = "96550000001" });
            var otp = backend.Store.Otps["ahmed"];

            // An expired code gets USR0022. Once made live again, it sets the password once, and a
            // second use also gets USR0022, so a successful reset uses the code up.
            otp.Expires = DateTime.Now.AddSeconds(-1);
            Assert.Equal("USR0022", (string)(await backend.Post("ForgotPassword", Reset(otp.Code)))["ResponseCode"]);
            otp.Expires = DateTime.Now.AddMinutes(1);
            Assert.Equal(0, (int)(await backend.Post("ForgotPassword", Reset(otp.Code)))["Status"]);
            Assert.Equal("USR0022", (string)(await backend.Post("ForgotPassword", Reset(otp.Code)))["ResponseCode"]);
        }

        [Fact]
        public async Task ChangePasswordFromTheSideMenuSetsTheNewPasswordForTheSession()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            phone.Run("menu");
            Assert.Contains("== ChangePasswordPage ==", phone.Run("tap 23"));
            // Only the new password is typed. The old password the page sends comes from the
            // session, as the next test shows by changing the stored one underneath it.
            phone.Run("type entryTop New1234");

            Assert.Contains("Your password is changed.", phone.Run("tap imageEnd"));
            Assert.Contains("== MainPage ==", phone.Run("answer Ok"));
            Assert.Equal("USR0001", (string)(await backend.Post("login", Login("Pass1234")))["ResponseCode"]);
            // Pass1234 no longer logs in, and New1234 does.
            Assert.Equal(0, (int)(await backend.Post("login", Login("New1234")))["Status"]);
            phone.Run("menu");
            phone.Run("tap 23");
            phone.Run("type entryTop New1234");
            // The same New1234 is now refused, which shows the session took the new password as
            // its old one.
            Assert.Contains("Old and new password can not be the same.", phone.Run("tap imageEnd"));
        }

        [Fact]
        public async Task AWrongOldPasswordGetsTheServiceMessageAndTheLoginPage()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            // Changing the stored password behind the session makes the old password the page
            // sends wrong. The service message shows, and Ok goes back to the login page.
            backend.Store.Data.Salesmen[0].Password = "Elsewhere1";
            phone.Run("menu");
            phone.Run("tap 23");
            phone.Run("type entryTop New1234");

            Assert.Contains("Terminal code, teller code, user name or password is wrong.", phone.Run("tap imageEnd"));
            Assert.Contains("== LoginPage ==", phone.Run("answer Ok"));
            // The refused change leaves the stored password as it was.
            Assert.Equal("Elsewhere1", backend.Store.Data.Salesmen[0].Password);
        }
    }
}
