using Android.StandIn;
using Xunit;

namespace SelteFen.Tests
{
    public class ConsignOrderTests
    {
        /// <summary>
        /// Fills one basket line (category, product, quantity) and taps add, then returns the
        /// screen after the tap so callers can check either the basket or an alert.
        /// </summary>
        static string Add(Handset phone, string category, string product, string quantity)
        {
            phone.Run($"pick pickerCategory {category}");
            phone.Run($"pick pickerProCat {product}");
            phone.Run($"type entryQuantity {quantity}");
            return phone.Run("tap imgAdd");
        }

        [Fact]
        public async Task ABasketSentFromTheConfirmationPageAddsTheQuantitiesToTheStock()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            phone.Run("tap lblConsignOrder");
            Add(phone, "Prepaid Cards", "Prepaid Card 5 KWD", "2");
            phone.Run("pick pickerCategory SIM Cards");
            // Typing into the search bar narrows the product picker of the picked category: "pre"
            // leaves only Prepaid SIM.
            Assert.Contains("items: Prepaid SIM\n", phone.Run("type entrySearchBar pre"));
            phone.Run("pick pickerProCat Prepaid SIM");
            phone.Run("type entryQuantity 3");
            phone.Run("tap imgAdd");
            Add(phone, "Internet Vouchers", "Internet 10 GB", "1");
            // Adding a product already in the basket merges it into its row: element 6 is the name
            // and element 7 the quantity, 2 + 4 = 6.
            var basket = Add(phone, "Prepaid Cards", "Prepaid Card 5 KWD", "4");
            Assert.Contains("6: Prepaid Card 5 KWD\n[7: 6]", basket);
            Assert.Contains("12: [x]", phone.Run("tap 12"));
            // Element 16 removes the Internet 10 GB row and element 13 opens the confirmation
            // page; imgCancel there returns to the order page with its category picker.
            Assert.DoesNotContain("Internet 10 GB", phone.Run("tap 16"));
            Assert.Contains("== ConsignOrderConfirmationPage ==", phone.Run("tap 13"));
            Assert.Contains("items: Prepaid Cards | SIM Cards | Internet Vouchers\n", phone.Run("tap imgCancel"));
            phone.Run("tap 13");

            var screen = phone.Run("tap imgOk");

            // The order lines hold product ids with summed quantities and no removed row. Stock
            // after OK is 16 for 101 (the 10 the provision test shows plus 6), 8 for 201 after 3
            // were added, and 3 for 301, unchanged.
            var order = backend.Store.Orders.Last();
            Assert.Contains($"Consign order {order.Id} is created.", screen);
            Assert.Equal(new Dictionary<int, int> { [101] = 6, [201] = 3 }, order.Lines);
            Assert.Contains("== MainPage ==", phone.Run("answer Ok"));
            var stock = backend.Store.Data.Salesmen[0].Stock;
            Assert.Equal((16, 8, 3), (stock[101].Count, stock[201].Count, stock[301].Count));
        }

        [Fact]
        public async Task AProductAddedAgainAfterItsRowWasClearedKeepsOneRowWithTheNewQuantity()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            phone.Run("tap lblConsignOrder");
            Add(phone, "Prepaid Cards", "Prepaid Card 5 KWD", "2");
            // Typing with no text clears the quantity in element 7. Adding the same product again
            // then sets 3 rather than adding to it, and still yields one row.
            phone.Run("type 7");

            var basket = Add(phone, "Prepaid Cards", "Prepaid Card 5 KWD", "3");

            Assert.Contains("6: Prepaid Card 5 KWD\n[7: 3]\n<8: image trash.png>", basket);
        }

        [Fact]
        public async Task NoProductOrAZeroQuantityShowsTheNoProductAlert()
        {
            await using var backend = await Backend.Start();
            var phone = backend.LogIn();
            phone.Run("tap lblConsignOrder");

            // Three cases raise the same alert: no product picked, a quantity of 0, and a basket
            // row set to 0 before element 9 is tapped. In the last case the order page stays open.
            Assert.Contains("Please select a product", phone.Run("tap imgAdd"));
            phone.Run("answer Ok");
            Assert.Contains("Please select a product", Add(phone, "Prepaid Cards", "Prepaid Card 5 KWD", "0"));
            phone.Run("answer Ok");
            phone.Run("type entryQuantity 2");
            phone.Run("tap imgAdd");
            phone.Run("type 7 0");
            var screen = phone.Run("tap 9");

            Assert.Contains("Please select a product", screen);
            Assert.Contains("== ConsignOrderNewPage ==", screen);
        }

        /// <summary>
        /// Request body for both GetProvision and ConsignOrder; GetProvision is sent with nulls for
        /// the provision and the product.
        /// </summary>
        static object Order(string provision, string product) => new
        {
            Username = "ahmed", Password = "Pass1234", DealerCode = "5001", TerminalCode = "T1001", ApplicationVersion = "1.0",
            ProvisionId = provision, OrderDetails = new[] { new { ProductId = product, Quantity = "2" } }
        };

        [Fact]
        public async Task AProvisionServesOneOrderOfKnownProductsWhoseQuantitiesBecomeNewSerials()
        {
            await using var backend = await Backend.Start();
            var provision = (await backend.Post("GetProvision", Order(null, null)))["ProvisionId"].ToString();

            // One provision serves one order. Two units of 101 append serials ending 11 and 12
            // after its 10 existing ones. Reusing the provision answers ORD0001 and an unknown
            // product ORD0002, and neither failure changes the count of 12.
            Assert.Equal(0, (int)(await backend.Post("ConsignOrder", Order(provision, "101")))["Status"]);
            Assert.Equal(new[] { "101000000011", "101000000012" }, backend.Store.Data.Salesmen[0].Stock[101].Skip(10));

            var reused = await backend.Post("ConsignOrder", Order(provision, "101"));
            Assert.Equal("ORD0001", (string)reused["ResponseCode"]);
            provision = (await backend.Post("GetProvision", Order(null, null)))["ProvisionId"].ToString();
            var unknown = await backend.Post("ConsignOrder", Order(provision, "999"));
            Assert.Equal("ORD0002", (string)unknown["ResponseCode"]);
            Assert.Equal("Product '999' does not exist.", (string)unknown["Message"]);
            Assert.Equal(12, backend.Store.Data.Salesmen[0].Stock[101].Count);
        }
    }
}
