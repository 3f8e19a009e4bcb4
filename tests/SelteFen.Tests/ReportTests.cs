/*
 * Checks the three reports reached from the main page's reports label, and the service rules
 * behind them. As builds a request body from a who array (terminal code, teller code, user name,
 * password) plus extra fields. Order and Sell use As to place orders the way the order pages do,
 * so the stock and sales the reports read come from real service calls. The last two tests seed
 * the store or post to the service directly, to check the date bounds, the date format and the
 * filtering by salesman.
 */
using System.Text.Json.Nodes;
using Android.StandIn;
using SelteFenService;
using Xunit;

namespace SelteFen.Tests
{
    /// <summary>The reports (total stock, sales by date range, serial tracking) and the service's report rules.</summary>
    public class ReportTests
    {
        /// <summary>
        /// Sara's credentials, in the same order as Backend.Ahmed, are used to show that each
        /// salesman sees only his own data.
        /// </summary>
        static readonly object[] Sara = { "T2002", "5002", "sara", "Pass5678" };

        static Dictionary<string, object> As(object[] who, params (string Key, object Value)[] more)
        {
            var body = new Dictionary<string, object> { ["TerminalCode"] = who[0], ["DealerCode"] = who[1], ["Username"] = who[2], ["Password"] = who[3], ["ApplicationVersion"] = "1.0" };
            // A later pair with the same key as a base field replaces it, since the dictionary
            // indexer overwrites.
            foreach (var (key, value) in more)
                body[key] = value;
            return body;
        }

        /// <summary>Places an order as the order pages do: a provision, then the order with it.</summary>
        static async Task Order(Backend backend, object[] who, string name, params (string Key, object Value)[] more)
        {
            // Each order takes a fresh provision id from GetProvision, and fails the test unless
            // Status is 0.
            var provision = (await backend.Post("GetProvision", As(who)))["ProvisionId"].ToString();
            var answer = await backend.Post(name, As(who, more.Append(("ProvisionId", provision)).ToArray()));
            Assert.Equal(0, (int)answer["Status"]);
        }

        /// <summary>
        /// Sells the serial range first to last of one product to one merchant; an empty last sells
        /// the single first serial.
        /// </summary>
        static Task Sell(Backend backend, object[] who, string merchant, string product, string first, string last) => Order(backend, who, "SaleOrder",
            ("OwnerDealerCode", merchant), ("OrderDetails", new[] { new { ProductId = product, StartSerialNumber = first, EndSerialNumber = last } }));

        [Fact]
        public async Task TotalStockListsTheStockLeftWithPricesAndAnEmptyStockShowsTheServiceMessage()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            // After these orders the report shows 6 of the 5 KWD card, which is the 10 held at the
            // start less the 4 sold, and 2 of the 10 KWD card.
            await Order(backend, Backend.Ahmed, "ConsignOrder", ("OrderDetails", new[] { new { ProductId = "102", Quantity = "2" } }));
            await Sell(backend, Backend.Ahmed, "M101", "101", "101000000001", "101000000004");
            phone.Run("tap lblReports");

            var screen = phone.Run("select 1 1");

            // The rows come out numbered, with the header as row 1.
            Assert.Contains("1. Amount | Product | Quantity", screen);
            Assert.Contains("2. 5.000 KWD | Prepaid Card 5 KWD | 6", screen);
            Assert.Contains("5. 10.000 KWD | Prepaid Card 10 KWD | 2", screen);
            phone.Run("back");
            lock (backend.Store)
                backend.Store.Data.Salesmen[0].Stock.Clear();
            Assert.Contains("You have no stock.", phone.Run("select 1 1"));
        }

        [Fact]
        public async Task SaleReportShowsTheSalesInTheRangeChosenOnTheCalendarsOrTheNoProductAlert()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            await Sell(backend, Backend.Ahmed, "M101", "101", "101000000001", "101000000003");
            // The start date is set to yesterday and the end date is left at its default of today,
            // which covers the sale just made.
            var yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            phone.Run("tap lblReports");
            phone.Run("select 1 2");
            phone.Run("tap 2");
            phone.Run("date 1 " + yesterday);
            phone.Run("tap 3");

            // Tap 5 asks for the report over the range set so far.
            var screen = phone.Run("tap 5");

            Assert.Contains("== SaleReportDetailPage ==", screen);
            Assert.Contains("1. Select Category | Merchant Name | Product | Quantity | Amount", screen);
            Assert.Contains("2. Prepaid Cards | Al Noor Mobile | Prepaid Card 5 KWD | 3 | 15.000 KWD", screen);
            phone.Run("back");
            // The end calendar opens on the end date chosen so far.
            Assert.Contains("calendar " + DateTime.Today.ToString("yyyy-MM-dd"), phone.Run("tap 4"));
            // Setting the end date to yesterday as well leaves a range before the sale, so no rows
            // come back and the page shows its product alert.
            phone.Run("date 1 " + yesterday);
            phone.Run("tap 3");
            Assert.Contains("Please select a product", phone.Run("tap 5"));
        }

        [Fact]
        public async Task SaleReportReadsItsDatesInArabicToo()
        {
            await using var backend = await Backend.Start();
            backend.Settings["Language"] = "Arabic";
            var phone = backend.LogIn();
            await Sell(backend, Backend.Ahmed, "M101", "101", "101000000001", "101000000003");
            phone.Run("tap lblReports");
            phone.Run("select 1 2");

            // With the Arabic language setting, the default dates still parse, and the report
            // opens without touching the calendars.
            Assert.Contains("== SaleReportDetailPage ==", phone.Run("tap 5"));
        }

        [Fact]
        public async Task StockTrackingShowsAScannedSerialsLastOrderAndWarnsOfAnEmptyOrUnknownSerial()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            await Sell(backend, Backend.Ahmed, "M102", "201", "201000000002", "");
            var sale = backend.Store.Orders.Last().Id;
            phone.Run("tap lblReports");
            phone.Run("select 1 3");
            Assert.Contains("Missing field.", phone.Run("tap imageSearch"));
            phone.Run("answer Ok");
            // The page is asked for the camera with permission refused. The flag is restored in
            // finally, so later tests still get the camera.
            Phone.CameraGranted = false;
            try
            {
                Assert.Contains("Please Allow Camera Permission.", phone.Run("tap imgCamera"));
                phone.Run("answer Cancel");
            }
            finally { Phone.CameraGranted = true; }

            phone.Run("tap imgCamera");
            // The scan fills entryTop with the serial sold above.
            Assert.Contains("[entryTop: 201000000002]", phone.Run("scan 899652010000000027"));
            var screen = phone.Run("tap imageSearch");

            // The detail labels show the product, its price, the id of the sale order as the last
            // order, and the category.
            foreach (var part in new[] { "lblModelFirst: Prepaid SIM", "lblModelSecond: 2.000 KWD", "lblModelThird: " + sale, "lblModelFourth: SIM Cards" })
                Assert.Contains(part, screen);
            phone.Run("back");
            // A serial never sold or held gets the no-stock message.
            phone.Run("type entryTop 201000000099");
            Assert.Contains("Does not have any stock.", phone.Run("tap imageSearch"));
        }

        [Fact]
        public async Task SalesReportCountsBothEndDaysWholeAndOnlyTheAskingSalesmansSales()
        {
            await using var backend = await Backend.Start();
            // Seeds three sales directly: two of ahmed's on the first and last instants of March,
            // and one of sara's in mid-March.
            lock (backend.Store)
                backend.Store.Sales.AddRange(new[]
                {
                    new Sale(1, "ahmed", "M101", "Al Noor Mobile", 101, 2, 10000, new DateTime(2026, 3, 1, 0, 0, 0)),
                    new Sale(2, "ahmed", "M101", "Al Noor Mobile", 101, 1, 5000, new DateTime(2026, 3, 31, 23, 59, 59)),
                    new Sale(3, "sara", "M201", "Sea Side Telecom", 102, 1, 10000, new DateTime(2026, 3, 15))
                });
            async Task<JsonArray> Report(object[] who, string start, string end) =>
                (await backend.Post("GetSalesReport", As(who, ("StartDate", start), ("EndDate", end), ("OwnerDealerCode", ""))))["SalesReport"].AsArray();

            // March 1 to March 31 keeps both of ahmed's sales, including the one at 23:59:59 on
            // the end day. The two rows for Al Noor Mobile merge into 2 + 1 = 3 units and 10000 +
            // 5000 = 15000.
            var march = Assert.Single(await Report(Backend.Ahmed, "2026-03-01", "2026-03-31"));
            Assert.Equal(("Al Noor Mobile", 3, 15000.0), ((string)march["Merchant"], (int)march["Quantity"], (double)march["TotalAmount"]));
            // Moving each bound in by one day drops both sales, so each end day counts whole.
            Assert.Empty(await Report(Backend.Ahmed, "2026-03-02", "2026-03-30"));
            // Sara's report holds only her own sale.
            Assert.Equal("Sea Side Telecom", (string)Assert.Single(await Report(Sara, "2026-03-01", "2026-03-31"))["Merchant"]);
            // This request gives its start date as 03/01/2026 and leaves out OwnerDealerCode, and
            // is refused with RPT0001.
            Assert.Equal("RPT0001", (string)(await backend.Post("GetSalesReport", As(Backend.Ahmed, ("StartDate", "03/01/2026"), ("EndDate", "2026-03-31"))))["ResponseCode"]);
        }

        [Fact]
        public async Task SerialTrackingAnswersFromTheSerialsHistoryWithItsOwnSalesmanOnly()
        {
            await using var backend = await Backend.Start();

            // Serial 301000000001 comes back for ahmed as a consigned Internet 1 GB voucher.
            // Asking as sara gets RPT0002 instead of rows.
            var rows = (await backend.Post("GetSerialTrackingReport", As(Backend.Ahmed, ("SerialNumber", "301000000001"))))["SerialTrackingReport"].AsArray();
            var other = await backend.Post("GetSerialTrackingReport", As(Sara, ("SerialNumber", "301000000001")));

            var consigned = Assert.Single(rows);
            Assert.Equal(("Internet 1 GB", 1500.0, "Internet Vouchers"), ((string)consigned["ProductName"], (double)consigned["Amount"], (string)consigned["Network"]));
            Assert.Equal("RPT0002", (string)other["ResponseCode"]);
        }
    }
}
