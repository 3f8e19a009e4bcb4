/*
 * Returns consigned stock through ReturnConsignOrderPage and its confirmation page, then checks
 * the stock the backend keeps for each product. Stock reads ahmed's serial list for one product
 * from the store, so counts taken afterwards show how many serials a return removed. The last test
 * posts GetProvision and ReturnConsignOrder directly, to check reuse of a provision and the
 * quantity rule.
 */
using SelteFen.Utility;
using Xunit;

namespace SelteFen.Tests
{
    /// <summary>Returning consigned stock (J11): ReturnConsignOrderPage, its confirmation, and the service's rules.</summary>
    public class ReturnConsignTests
    {
        /// <summary>
        /// Finds ahmed by user name and reads his serials of the given product.
        /// </summary>
        static List<string> Stock(Backend backend, int product) => backend.Store.Data.Salesmen.First(s => s.UserName == "ahmed").Stock[product];

        [Fact]
        public async Task ReturningTwoProductsThroughThePagesLowersTheStockAndGoesHome()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            // The offline voucher image opens the return page, which lists each product with its
            // stock; row 4 is the 5 KWD card, with 10.
            Assert.Contains("<4: Prepaid Cards | Prepaid Card 5 KWD | 10>", phone.Run("tap imgOfflineVoucher"));
            phone.Run("tap 4");
            phone.Run("type 8 2");
            phone.Run("tap 9");
            phone.Run("type 13 1");
            // Two of product 101 and one of a second product are entered. 301 stays at 3, the
            // count the last test starts from, so the single unit came from 201.
            phone.Run("tap 18");

            var screen = phone.Run("tap imgOk");

            // The order number varies, so the message is matched by pattern.
            Assert.Matches(@"Return order \d+ is created\.", screen);
            Assert.Contains("== MainPage ==", phone.Run("answer Ok"));
            Assert.Equal(8, Stock(backend, 101).Count);
            Assert.Equal(4, Stock(backend, 201).Count);
            Assert.Equal(3, Stock(backend, 301).Count);
        }

        [Fact]
        public async Task SubmitAfterTheStockFailedToLoadOpensTheConfirmationWithNothingToReturn()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            // Pointing the endpoint at a path under the backend makes the stock request fail, as
            // the connection alert shows.
            Constraints.BaseServiceEndpoint = backend.Url + "nowhere/";
            Assert.Contains("Service connection is not working.", phone.Run("tap imgOfflineVoucher"));
            phone.Run("answer Ok");

            // Even with no stock loaded, submitting opens the confirmation page.
            Assert.Contains("== ReturnConsignOrderConfirmationPage ==", phone.Run("tap 4"));
        }

        [Fact]
        public async Task ReturningMoreThanTheStockShowsTheServiceMessageAndKeepsTheStock()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            phone.Run("tap imgOfflineVoucher");
            phone.Run("tap 4");
            // Asking to return 20 of the 5 KWD card, when 10 are held, is refused by the service.
            // After Ok the page stays on the confirmation, and the stock is unchanged.
            phone.Run("type 8 20");
            phone.Run("tap 17");

            var screen = phone.Run("tap imgOk");

            Assert.Contains("You hold 10 of Prepaid Card 5 KWD; you cannot return 20.", screen);
            Assert.Contains("== ReturnConsignOrderConfirmationPage ==", phone.Run("answer Ok"));
            Assert.Equal(10, Stock(backend, 101).Count);
        }

        [Fact]
        public async Task AReturnTakesItsProvisionOnceAndOnlyAPositiveQuantity()
        {
            await using var backend = await Backend.Start();
            // Builds the body for both GetProvision and ReturnConsignOrder; a null provision
            // leaves ProvisionId null.
            object Return(object provision, string quantity) => new
            {
                Username = "ahmed", Password = "Pass1234", DealerCode = "5001", TerminalCode = "T1001", ApplicationVersion = "1.0",
                ProvisionId = provision?.ToString(), OrderDetails = new[] { new { ProductId = "301", Quantity = quantity } }
            };
            var provision = (await backend.Post("GetProvision", Return(null, null)))["ProvisionId"];

            var returned = await backend.Post("ReturnConsignOrder", Return(provision, "2"));
            // The provision that already carried the first return is refused with ORD0001. A fresh
            // provision with quantity -1 is refused with ORD0004, and the message quotes the
            // quantity.
            var reused = await backend.Post("ReturnConsignOrder", Return(provision, "1"));
            var refused = await backend.Post("ReturnConsignOrder", Return((await backend.Post("GetProvision", Return(null, null)))["ProvisionId"], "-1"));

            Assert.Equal(0, (int)returned["Status"]);
            Assert.Equal("ORD0001", (string)reused["ResponseCode"]);
            Assert.Equal("ORD0004", (string)refused["ResponseCode"]);
            Assert.Contains("-1", (string)refused["Message"]);
            // Only the first return moved stock: one of 301's three serials is left, and two
            // Return moves are logged for it, matching the two units returned.
            Assert.Equal(new[] { "301000000001" }, Stock(backend, 301));
            Assert.Equal(2, backend.Store.Moves.Count(m => m.Kind == "Return" && m.ProductId == 301));
        }
    }
}
