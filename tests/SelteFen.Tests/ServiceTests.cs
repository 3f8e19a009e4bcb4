/*
 * Posts requests straight to the backend as the app sends them and checks the reply fields:
 * endpoint names, session errors, minimum app version and the salesman's lists. Request builds the
 * login-style body shared by every call, with password and version changeable per test.
 */
using Xunit;

namespace SelteFen.Tests
{
    /// <summary>The service's rules the jobs rest on, asked as the app asks them.</summary>
    public class ServiceTests
    {
        static object Request(string password = "Pass1234", string version = "1.0") => new
        {
            Username = "ahmed", Password = password, DealerCode = "5001", TerminalCode = "T1001",
            TerminalSerialNumber = "T1001", ApplicationVersion = version
        };

        [Fact]
        public async Task LoginAnswersTheDealerCodeUnderEitherCaseOfItsName()
        {
            await using var backend = await Backend.Start();

            // Both spellings of the endpoint name must reach the same login and return the same
            // dealer code.
            foreach (var name in new[] { "login", "Login" })
            {
                var answer = await backend.Post(name, Request());
                Assert.Equal(0, (int)answer["Status"]);
                Assert.Equal("DLR-5001", (string)answer["DealerCode"]);
            }
        }

        [Fact]
        public async Task ARequestThatDoesNotNameItsSalesmanGetsTheSessionCodeAndEmptyLists()
        {
            await using var backend = await Backend.Start();

            // A wrong password still returns a reply of the normal shape: nonzero status, code
            // USR0001 and an empty merchant list rather than a missing one.
            var answer = await backend.Post("GetMerchants", Request(password: "wrong"));

            Assert.NotEqual(0, (int)answer["Status"]);
            Assert.Equal("USR0001", (string)answer["ResponseCode"]);
            Assert.Empty(answer["Merchants"].AsArray());
        }

        [Fact]
        public async Task AVersionBelowTheMinimumIsOutOfDate()
        {
            await using var backend = await Backend.Start("--MinimumApplicationVersion", "1.2");

            // With minimum 1.2, version 1.1.9 gets 9036 while 1.2.0 passes, so versions are
            // compared part by part, with 1.2.0 treated as equal to 1.2.
            Assert.Equal("9036", (string)(await backend.Post("login", Request(version: "1.1.9")))["ResponseCode"]);
            Assert.Equal(0, (int)(await backend.Post("login", Request(version: "1.2.0")))["Status"]);
        }

        [Fact]
        public async Task ListsComeFromTheSalesmansOwnData()
        {
            await using var backend = await Backend.Start();

            var merchants = (await backend.Post("GetMerchants", Request()))["Merchants"].AsArray();
            var categories = (await backend.Post("GetPhysicalProducts", Request()))["ProductCategories"].AsArray();
            var stock = (await backend.Post("GetPhysicalStock", Request()))["DealerProductStocks"].AsArray();

            Assert.Equal(new[] { "M101", "M102", "M103" }, merchants.Select(m => (string)m["DealerCode"]));
            Assert.True(categories.Count >= 3);
            // Product 101 reports quantity 10, the count the first sale test reduces to 7.
            Assert.Contains(stock, s => (int)s["Id"] == 101 && (int)s["Quantity"] == 10);
        }
    }
}
