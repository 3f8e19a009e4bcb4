using System.Text.RegularExpressions;
using Android.StandIn;
using Xunit;

namespace SelteFen.Tests
{
    public class SaleOrderTests
    {
        // The on-screen id of the first line showing the text (code-built views are numbered).
        static string Id(string screen, string text) =>
            Regex.Match(screen, @"^[<\[]?(\w+): [^\n]*" + Regex.Escape(text), RegexOptions.Multiline).Groups[1].Value;

        // Runs the command with the id of the line showing the text, e.g. Do(phone, "tap", "Prepaid SIM |").
        static string Do(Handset phone, string verb, string text, string arg = "") =>
            phone.Run($"{verb} {Id(phone.Screen, text)} {arg}".Trim());

        /// <summary>
        /// Logs in, opens the offline sale screen through imgOfflineSale and picks the merchant
        /// Gulf Phones; the first test expects this merchant's sale to be recorded under code M102.
        /// </summary>
        static Handset SaleOrderPage(Backend backend)
        {
            var phone = backend.LogIn();
            phone.Run("tap imgOfflineSale");
            phone.Run("pick picker Gulf Phones");
            return phone;
        }

        [Fact]
        public async Task ARangeAndTwoSingleSerialsAreSoldToTheMerchantAndLeaveTheStock()
        {
            await using var backend = await Backend.Start();
            var phone = SaleOrderPage(backend);

            // The range 101000000001 to 101000000003 is inclusive, so the basket line reads (3);
            // the stock checks below expect those three serials gone.
            Do(phone, "tap", "Prepaid Card 5 KWD |");
            Do(phone, "type", "(From)", "101000000001");
            Do(phone, "type", "(To)", "101000000003");
            Assert.Contains("101000000001 - 101000000003 (3)", Do(phone, "tap", "addtobasket.png"));
            Do(phone, "tap", "Prepaid Card 5 KWD |");
            Do(phone, "tap", "Prepaid SIM |");
            // Switches the SIM section to single-serial entry: one serial is typed, the next comes
            // from the scanner.
            Do(phone, "tap", "One By One");
            Do(phone, "type", "(Serial Number)", "201000000002");
            Do(phone, "tap", "addtobasket.png");
            Assert.Contains("== ZXingScannerPage ==", Do(phone, "tap", "camera.png"));
            // The scanned serial is placed into an entry field, so the dump shows it followed by
            // the field's closing bracket.
            Assert.Contains("201000000004]", phone.Run("scan 201000000004"));
            Assert.Contains("201000000004 (1)", Do(phone, "tap", "addtobasket.png"));
            // imgBtn submits the basket and imgOk confirms it; the confirmation message carries a
            // generated order number, hence the regex match below.
            phone.Run("tap imgBtn");
            var screen = phone.Run("tap imgOk");

            Assert.Matches("Sale order \\d+ to Gulf Phones is created.", screen);
            Assert.Contains("== MainPage ==", phone.Run("answer Ok"));
            var stock = backend.Store.Data.Salesmen[0].Stock;
            // Only 7 of the 101 serials may remain, and none of them the range's upper end; for
            // 201 the typed 201000000002 and the scanned 201000000004 are gone, leaving 001, 003
            // and 005.
            Assert.Equal(7, stock[101].Count);
            Assert.DoesNotContain("101000000003", stock[101]);
            Assert.Equal(new[] { "201000000001", "201000000003", "201000000005" }, stock[201]);
            var sale = backend.Store.Sales.Single(s => s.ProductId == 101);
            // Three cards from the range give one sale record of quantity 3 and amount 15000.0.
            Assert.Equal(("M102", 3, 15000.0), (sale.MerchantCode, sale.Quantity, sale.Amount));
        }

        [Fact]
        public async Task EachMistakeInASectionShowsItsOwnWarningAndAddsNothing()
        {
            await using var backend = await Backend.Start();
            var phone = SaleOrderPage(backend);

            // Each warning is dismissed with answer Ok before the next step, so every assert sees
            // only the alert raised by its own mistake.
            Assert.Contains("Please select a product", phone.Run("tap imgBtn"));
            phone.Run("answer Ok");
            Do(phone, "tap", "Internet 1 GB |");
            Assert.Contains("Missing field.", Do(phone, "tap", "addtobasket.png"));
            phone.Run("answer Ok");
            Do(phone, "type", "(From)", "301000000003");
            Do(phone, "type", "(To)", "301000000001");
            // From 301000000003 is above To 301000000001, and the app rejects that reversed range
            // with this message.
            Assert.Contains("Serial user or password is wrong.", Do(phone, "tap", "addtobasket.png"));
            phone.Run("answer Ok");
            // A field is found by its current value: the text "301000000003]" matches the From
            // entry. From is changed first, so "301000000001]" then matches only the To entry,
            // leaving the range 301000000002 to 301000000003.
            Do(phone, "type", "301000000003]", "301000000002");
            Do(phone, "type", "301000000001]", "301000000003");
            Do(phone, "tap", "addtobasket.png");
            Do(phone, "tap", "One By One");
            Do(phone, "type", "(Serial Number)", "301000000003");
            // 301000000003 is already inside the basketed range, so adding it alone is refused.
            Assert.Contains("Serial Number Available!", Do(phone, "tap", "addtobasket.png"));
            phone.Run("answer Ok");
            Do(phone, "type", "301000000003]", "301000000001");
            Do(phone, "tap", "addtobasket.png");
            Do(phone, "type", "(Serial Number)", "301000000009");
            var screen = Do(phone, "tap", "addtobasket.png");

            Assert.Contains("Out of Stock", screen);
            // After the out-of-stock serial exactly one alert is open, and the earlier range line
            // is still in the basket.
            Assert.Single(Regex.Matches(screen, "alert:"));
            Assert.Contains("301000000002 - 301000000003 (2)", screen);
            Assert.DoesNotContain("301000000009 (1)", phone.Run("answer Ok"));
        }

        [Fact]
        public async Task ScanWithoutCameraPermissionAsksForIt()
        {
            await using var backend = await Backend.Start();
            var phone = SaleOrderPage(backend);
            Do(phone, "tap", "Prepaid SIM |");
            // The permission flag is static, so it is restored in finally; test parallelization is
            // switched off for the assembly, so no other test runs while it is false.
            Phone.CameraGranted = false;
            try
            {
                var screen = Do(phone, "tap", "camera.png");

                Assert.Contains("Please Allow Camera Permission.", screen);
                Assert.DoesNotContain("alert:", phone.Run("answer Ok"));
            }
            finally
            {
                Phone.CameraGranted = true;
            }
        }

        /// <summary>
        /// Builds a SaleOrder request body with fixed credentials; the provision id is sent as a
        /// string, and each line is an anonymous object of product, serial range and quantity.
        /// </summary>
        static object Sale(long provision, string merchant, params object[] lines) => new
        {
            Username = "ahmed", Password = "Pass1234", DealerCode = "5001", TerminalCode = "T1001", ApplicationVersion = "1.0",
            ProvisionId = provision.ToString(), OwnerDealerCode = merchant, OrderDetails = lines
        };

        [Fact]
        public async Task SaleOrderSellsOnlyTheSalesmansSerialsToHisMerchantOncePerProvision()
        {
            await using var backend = await Backend.Start();
            // Asks GetProvision for a fresh provision id, sending a body with provision 0 and no
            // merchant.
            async Task<long> Provision() => (long)(await backend.Post("GetProvision", Sale(0, null)))["ProvisionId"];
            var line = new { ProductId = "301", StartSerialNumber = "301000000001", EndSerialNumber = "301000000001", Quantity = "1" };

            var foreign = await backend.Post("SaleOrder", Sale(await Provision(), "M201", line));
            // The unknown serial 102000000001 makes this whole order fail, so its valid
            // 301000000001 line is not sold either and can still be sold below.
            var missing = await backend.Post("SaleOrder", Sale(await Provision(), "M101", line,
                new { ProductId = "301", StartSerialNumber = "102000000001", EndSerialNumber = "102000000001", Quantity = "1" }));
            long provision = await Provision();
            var sold = await backend.Post("SaleOrder", Sale(provision, "M101", line));
            // Same provision as the sale just made, with a different serial: the provision is
            // already used, so the reply is ORD0001.
            var reused = await backend.Post("SaleOrder", Sale(provision, "M101",
                new { ProductId = "301", StartSerialNumber = "301000000002", EndSerialNumber = "301000000002", Quantity = "1" }));
            // A new provision, but 301000000001 is already sold, so the message names that serial.
            var again = await backend.Post("SaleOrder", Sale(await Provision(), "M101", line));

            Assert.Equal("DLR0062", (string)foreign["ResponseCode"]);
            Assert.Equal("DLR0062", (string)missing["ResponseCode"]);
            Assert.Contains("102000000001", (string)missing["Message"]);
            Assert.Equal(0, (int)sold["Status"]);
            Assert.Equal("ORD0001", (string)reused["ResponseCode"]);
            Assert.Contains("301000000001", (string)again["Message"]);
            // Of the four orders only the one answered with status 0 took effect: one serial gone
            // and one sale record of 1 unit for 1500.0.
            Assert.Equal(new[] { "301000000002", "301000000003" }, backend.Store.Data.Salesmen[0].Stock[301]);
            Assert.Equal((1, 1500.0), backend.Store.Sales.Select(s => (s.Quantity, s.Amount)).Single());
        }
    }
}
