/*
 * Boots the app in a new temp folder and checks that startup ends on MainActivity showing the
 * login page with its fields empty and the checkbox unticked; typing into a field and tapping the
 * checkbox must then change the screen dump.
 */
using Android.StandIn;
using SelteFen.Droid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelteFen.Tests
{
    public class StartTests
    {
        [Fact]
        public void BootsThroughSplashScreenAndMainActivityToTheLoginPage()
        {
            var phone = Handset.Boot(Directory.CreateTempSubdirectory().FullName);

            Assert.IsType<MainActivity>(Screen.Activity);
            foreach (var part in new[] { "== LoginPage ==", "[entryTerminalCode: ]", "[entryTellerCode: ]", "[entryUserName: ]", "[entryPassword: ]", "checkbox: [ ]", "<imgLogin: image loginbtn.png>", "<lblForgetPassword: Forget Password?>" })
                Assert.Contains(part, phone.Screen);
            Assert.Contains("[entryUserName: abc]", phone.Run("type entryUserName abc"));
            Assert.Contains("checkbox: [x]", phone.Run("tap checkbox"));
        }
    }
}
