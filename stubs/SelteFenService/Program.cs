// Stand-in for the app's back-end service: one POST route per endpoint the app calls, state in memory, seeded from data.json.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SelteFenService
{
    public static class Service
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            PropertyNameCaseInsensitive = true,
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new LenientString() }
        };

        public static void Main(string[] args) => Create(args).Run();

        /// <summary>
        /// Builds the service. Settings (command line, environment or config): urls (default http://127.0.0.1:5080),
        /// DataFile (default data.json beside the assembly), MinimumApplicationVersion (default 1.0), OtpMinutes (default 3).
        /// The state is the Store singleton: app.Services.GetRequiredService&lt;Store&gt;().
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ApplicationName = typeof(Service).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory
            });
            var config = builder.Configuration;
            if (string.IsNullOrEmpty(config["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            var store = new Store(config["DataFile"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"),
                config["MinimumApplicationVersion"] ?? "1.0", double.Parse(config["OtpMinutes"] ?? "3", System.Globalization.CultureInfo.InvariantCulture));
            builder.Services.AddSingleton(store);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();

            // Routes match case-insensitively, so "login" and "Login" are one route.
            Route(app, store, "login", store.Login, versioned: true);
            Route(app, store, "GetMerchants", store.GetMerchants, "Merchants");
            Route(app, store, "GetPhysicalProducts", store.GetPhysicalProducts, "ProductCategories");
            Route(app, store, "GetPhysicalStock", store.GetPhysicalStock, "DealerProductStocks");
            Route(app, store, "GetProvision", store.GetProvision);
            Route(app, store, "ConsignOrder", store.ConsignOrder, versioned: true);
            Route(app, store, "SaleOrder", store.SaleOrder, versioned: true);
            Route(app, store, "ReturnConsignOrder", store.ReturnConsignOrder, versioned: true);
            Route(app, store, "GetSalesReport", store.GetSalesReport, "SalesReport");
            Route(app, store, "GetSerialTrackingReport", store.GetSerialTrackingReport, "SerialTrackingReport");
            Route(app, store, "SetDealerActivity", store.SetDealerActivity);
            Route(app, store, "Feedback", store.Feedback);
            Route(app, store, "ChangePassword", store.ChangePassword);
            Route(app, store, "CreateOTP", store.CreateOTP, anonymous: true);
            Route(app, store, "ForgotPassword", store.ForgotPassword, anonymous: true);
            return app;
        }

        static void Route(WebApplication app, Store store, string name, Func<Request, Salesman, Dictionary<string, object>> handle,
            string list = null, bool versioned = false, bool anonymous = false)
        {
            app.MapPost("/" + name, async (HttpRequest http) =>
            {
                Dictionary<string, object> answer;
                try
                {
                    var request = await JsonSerializer.DeserializeAsync<Request>(http.Body, Json)
                        ?? throw new Refused("GEN0001", "The request is empty.");
                    lock (store)
                    {
                        if (versioned && store.OutOfDate(request.ApplicationVersion))
                            throw new Refused("9036", "This version of the application is out of date. Please install the new version.");
                        answer = handle(request, anonymous ? null : store.Authenticate(request));
                    }
                }
                catch (Refused refused)
                {
                    answer = new Dictionary<string, object> { ["Status"] = 1, ["ResponseCode"] = refused.Code, ["Message"] = refused.Message };
                }
                catch (JsonException)
                {
                    answer = new Dictionary<string, object> { ["Status"] = 1, ["ResponseCode"] = "GEN0001", ["Message"] = "The request could not be read." };
                }
                if (list != null)
                    answer.TryAdd(list, Array.Empty<object>());
                answer["HostDateTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                return Results.Json(answer, Json);
            });
        }
    }

    /// <summary>A refusal: answered with a non-zero Status, this ResponseCode and the message.</summary>
    public class Refused : Exception
    {
        public readonly string Code;

        public Refused(string code, string message) : base(message) => Code = code;
    }

    /// <summary>Reads a number (or any JSON value) into a string member, as the app sends ids and quantities either way.</summary>
    public class LenientString : JsonConverter<string>
    {
        public override string Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) => reader.TokenType switch
        {
            JsonTokenType.String => reader.GetString(),
            JsonTokenType.Null => null,
            JsonTokenType.StartObject or JsonTokenType.StartArray => JsonDocument.ParseValue(ref reader).RootElement.GetRawText(),
            _ => Encoding.UTF8.GetString(reader.ValueSpan)
        };

        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options) => writer.WriteStringValue(value);
    }

    #region Requests and data

    /// <summary>The request members the rules read, from every endpoint.</summary>
    public class Request
    {
        public string Username, Password, DealerCode, TerminalCode, ApplicationVersion, ReserveInfo;
        public double Latitude, Longitude;
        public string Msisdn, OneTimePassword, NewPassword, ProvisionId, OwnerDealerCode, Comment, OperationCode;
        public string StartDate, EndDate, SerialNumber;
        public List<OrderLine> OrderDetails;
    }

    /// <summary>A line of ConsignOrder/ReturnConsignOrder (ProductId, Quantity) or SaleOrder (ProductId, serial range).</summary>
    public class OrderLine
    {
        public string ProductId, Quantity, StartSerialNumber, EndSerialNumber;
    }

    public class Data
    {
        public List<Category> Categories = new();
        public List<Salesman> Salesmen = new();
    }

    public class Category
    {
        public int Id;
        public string Description, Type;
        public List<Product> Products = new();
    }

    public class Product
    {
        public int Id;
        public string Description;
        public double Amount;
    }

    /// <summary>A merchant with Latitude, Longitude and MaxDistanceKm set has a region: requests must come from within it.</summary>
    public class Merchant
    {
        public int DealerId;
        public string DealerCode, DealerName, Address, ExternalSerialNumber, TerminalCode;
        public double? Latitude, Longitude, MaxDistanceKm;
    }

    /// <summary>TellerCode is the request's DealerCode; DealerCode is the code the login answer shows.</summary>
    public class Salesman
    {
        public string TerminalCode, TellerCode, UserName, Password, PhoneNumber, DealerCode;
        public List<Merchant> Merchants = new();
        public Dictionary<int, List<string>> Stock = new();
    }

    public record Order(long Id, string Kind, string Salesman, string Merchant, DateTime Time, Dictionary<int, int> Lines);

    /// <summary>One step in a serial number's history: Kind Consign, Sale or Return.</summary>
    public record Move(string Serial, int ProductId, long OrderId, string Kind, string Salesman, string Merchant, DateTime Time);

    public record Sale(long OrderId, string Salesman, string MerchantCode, string MerchantName, int ProductId, int Quantity, double Amount, DateTime Time);

    public record Activity(string Salesman, string Merchant, string OperationCode, string ReserveInfo, DateTime Time);

    public record Note(string Salesman, string Merchant, string Comment, DateTime Time);

    public class Otp
    {
        public string Code;
        public DateTime Expires;
        public bool Used;
    }

    #endregion

    /// <summary>The service's state and rules. Every method runs under a lock on the store.</summary>
    public class Store
    {
        public readonly Data Data;
        public readonly string MinimumApplicationVersion;
        public readonly double OtpMinutes;
        public readonly List<Order> Orders = new();
        public readonly List<Move> Moves = new();
        public readonly List<Sale> Sales = new();
        public readonly List<Activity> Activities = new();
        public readonly List<Note> Feedbacks = new();
        public readonly Dictionary<long, string> Provisions = new();
        public readonly Dictionary<string, Otp> Otps = new();
        long lastOrder = 100000, lastProvision = 700000;

        public Store(string dataFile, string minimumVersion, double otpMinutes)
        {
            Data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile), Service.Json);
            MinimumApplicationVersion = minimumVersion;
            OtpMinutes = otpMinutes;
            foreach (var s in Data.Salesmen)
            {
                var order = NewOrder("Consign", s, null);
                foreach (var (id, serials) in s.Stock)
                {
                    order.Lines[id] = serials.Count;
                    Moves.AddRange(serials.Select(x => new Move(x, id, order.Id, "Consign", s.UserName, null, order.Time)));
                }
            }
        }

        #region Checks

        /// <summary>A missing or unreadable version counts as 0, so it is out of date whenever the minimum is above 0.</summary>
        public bool OutOfDate(string version) => ParseVersion(version) < ParseVersion(MinimumApplicationVersion);

        static Version ParseVersion(string text)
        {
            var parts = (text ?? "").Split('.').Select(x => int.TryParse(x, out var n) ? Math.Max(n, 0) : 0).Concat(new[] { 0, 0, 0, 0 }).ToArray();
            return new Version(parts[0], parts[1], parts[2], parts[3]);
        }

        /// <summary>The salesman the request names: teller code, terminal code and password must match; the user name too when sent.</summary>
        public Salesman Authenticate(Request r) => Data.Salesmen.FirstOrDefault(s => s.TellerCode == r.DealerCode && s.TerminalCode == r.TerminalCode
                && s.Password == r.Password && (r.Username == null || string.Equals(s.UserName, r.Username, StringComparison.OrdinalIgnoreCase)))
            ?? throw new Refused("USR0001", "Terminal code, teller code, user name or password is wrong.");

        static Merchant MerchantOf(Salesman s, string code) => s.Merchants.FirstOrDefault(m => m.DealerCode == code)
            ?? throw new Refused("DLR0062", $"Merchant '{code}' is not one of your merchants.");

        static void InRegion(Merchant m, Request r)
        {
            if (m.Latitude == null || m.Longitude == null || m.MaxDistanceKm == null)
                return;
            double rad = Math.PI / 180, dLat = (r.Latitude - m.Latitude.Value) * rad, dLon = (r.Longitude - m.Longitude.Value) * rad;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(r.Latitude * rad) * Math.Cos(m.Latitude.Value * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
            if (12742 * Math.Asin(Math.Sqrt(a)) > m.MaxDistanceKm)
                throw new Refused("DLR0094", $"You are out of the region of {m.DealerName}.");
        }

        (Product Product, Category Category) ProductOf(string id)
        {
            foreach (var c in Data.Categories)
                foreach (var p in c.Products)
                    if (p.Id.ToString() == id?.Trim())
                        return (p, c);
            throw new Refused("ORD0002", $"Product '{id}' does not exist.");
        }

        void TakeProvision(Salesman s, string id)
        {
            if (!long.TryParse(id, out var number) || !Provisions.TryGetValue(number, out var owner) || owner != s.UserName)
                throw new Refused("ORD0001", $"Provision '{id}' is unknown or already used.");
            Provisions.Remove(number);
        }

        static List<OrderLine> Lines(Request r) => r.OrderDetails?.Count > 0 ? r.OrderDetails : throw new Refused("ORD0003", "The order has no products.");

        static int Quantity(OrderLine line, Product p) => int.TryParse(line.Quantity?.Trim(), out var n) && n > 0 && n <= 1000
            ? n : throw new Refused("ORD0004", $"Quantity '{line.Quantity}' of {p.Description} is not a whole number from 1 to 1000.");

        Order NewOrder(string kind, Salesman s, string merchant)
        {
            var order = new Order(++lastOrder, kind, s.UserName, merchant, DateTime.Now, new Dictionary<int, int>());
            Orders.Add(order);
            return order;
        }

        static Dictionary<string, object> Ok(string message, params (string Key, object Value)[] members)
        {
            var answer = new Dictionary<string, object> { ["Status"] = 0, ["ResponseCode"] = "", ["Message"] = message };
            foreach (var (key, value) in members)
                answer[key] = value;
            return answer;
        }

        #endregion

        #region Endpoints

        public Dictionary<string, object> Login(Request r, Salesman s) => Ok($"Welcome, {s.UserName}.", ("DealerCode", s.DealerCode));

        public Dictionary<string, object> GetMerchants(Request r, Salesman s) => Ok($"{s.Merchants.Count} merchants.", ("Merchants", s.Merchants));

        public Dictionary<string, object> GetPhysicalProducts(Request r, Salesman s) => Ok("Product list.", ("ProductCategories", Data.Categories));

        public Dictionary<string, object> GetPhysicalStock(Request r, Salesman s)
        {
            var stock = s.Stock.Where(x => x.Value.Count > 0).Select(x => new { Id = x.Key, Quantity = x.Value.Count }).ToList();
            return Ok(stock.Count > 0 ? "Your stock." : "You have no stock.", ("DealerProductStocks", stock));
        }

        public Dictionary<string, object> GetProvision(Request r, Salesman s)
        {
            Provisions[++lastProvision] = s.UserName;
            return Ok($"Provision {lastProvision} is issued.", ("ProvisionId", lastProvision));
        }

        public Dictionary<string, object> ConsignOrder(Request r, Salesman s)
        {
            TakeProvision(s, r.ProvisionId);
            var wanted = Lines(r).Select(line =>
            {
                var p = ProductOf(line.ProductId).Product;
                return (p, Quantity(line, p));
            }).ToList();
            var order = NewOrder("Consign", s, null);
            foreach (var (p, quantity) in wanted)
            {
                long last = Moves.Where(m => m.ProductId == p.Id).Select(m => long.Parse(m.Serial)).DefaultIfEmpty(p.Id * 1_000_000_000L).Max();
                var serials = Enumerable.Range(1, quantity).Select(i => (last + i).ToString("D12")).ToList();
                (s.Stock.TryGetValue(p.Id, out var held) ? held : s.Stock[p.Id] = new List<string>()).AddRange(serials);
                Moves.AddRange(serials.Select(x => new Move(x, p.Id, order.Id, "Consign", s.UserName, null, order.Time)));
                order.Lines[p.Id] = order.Lines.GetValueOrDefault(p.Id) + quantity;
            }
            return Ok($"Consign order {order.Id} is created.");
        }

        public Dictionary<string, object> ReturnConsignOrder(Request r, Salesman s)
        {
            TakeProvision(s, r.ProvisionId);
            var wanted = new Dictionary<Product, int>();
            foreach (var line in Lines(r))
            {
                var p = ProductOf(line.ProductId).Product;
                wanted[p] = wanted.GetValueOrDefault(p) + Quantity(line, p);
            }
            foreach (var (p, quantity) in wanted)
            {
                int held = s.Stock.GetValueOrDefault(p.Id)?.Count ?? 0;
                if (quantity > held)
                    throw new Refused("ORD0005", $"You hold {held} of {p.Description}; you cannot return {quantity}.");
            }
            var order = NewOrder("Return", s, null);
            foreach (var (p, quantity) in wanted)
            {
                var held = s.Stock[p.Id];
                var serials = held.GetRange(held.Count - quantity, quantity);
                held.RemoveRange(held.Count - quantity, quantity);
                Moves.AddRange(serials.Select(x => new Move(x, p.Id, order.Id, "Return", s.UserName, null, order.Time)));
                order.Lines[p.Id] = quantity;
            }
            return Ok($"Return order {order.Id} is created.");
        }

        public Dictionary<string, object> SaleOrder(Request r, Salesman s)
        {
            TakeProvision(s, r.ProvisionId);
            var merchant = MerchantOf(s, r.OwnerDealerCode);
            InRegion(merchant, r);
            var sold = new List<(Product Product, string Serial)>();
            foreach (var line in Lines(r))
            {
                var p = ProductOf(line.ProductId).Product;
                var held = s.Stock.GetValueOrDefault(p.Id) ?? new List<string>();
                foreach (var serial in Serials(line, held.Count, p))
                {
                    if (!held.Contains(serial))
                        throw new Refused("DLR0062", $"Serial number {serial} is not in your stock of {p.Description}.");
                    if (sold.Any(x => x.Serial == serial))
                        throw new Refused("ORD0006", $"Serial number {serial} is in the order twice.");
                    sold.Add((p, serial));
                }
            }
            var order = NewOrder("Sale", s, merchant.DealerCode);
            foreach (var group in sold.GroupBy(x => x.Product))
            {
                var p = group.Key;
                s.Stock[p.Id].RemoveAll(x => group.Any(g => g.Serial == x));
                Moves.AddRange(group.Select(x => new Move(x.Serial, p.Id, order.Id, "Sale", s.UserName, merchant.DealerCode, order.Time)));
                Sales.Add(new Sale(order.Id, s.UserName, merchant.DealerCode, merchant.DealerName, p.Id, group.Count(), p.Amount * group.Count(), order.Time));
                order.Lines[p.Id] = group.Count();
            }
            return Ok($"Sale order {order.Id} to {merchant.DealerName} is created.");
        }

        /// <summary>The serials of a sale line: one when End is empty or equal to Start, else the numeric range Start..End.</summary>
        static IEnumerable<string> Serials(OrderLine line, int held, Product p)
        {
            string start = line.StartSerialNumber?.Trim(), end = line.EndSerialNumber?.Trim();
            if (string.IsNullOrEmpty(start))
                throw new Refused("ORD0007", $"A serial number of {p.Description} is missing.");
            if (string.IsNullOrEmpty(end) || end == start)
                return new[] { start };
            if (start.Length != end.Length || start.Length > 18 || !long.TryParse(start, out var first) || !long.TryParse(end, out var last) || last < first)
                throw new Refused("ORD0008", $"Serial range {start} - {end} of {p.Description} is not valid.");
            if (last - first >= held)
                throw new Refused("DLR0062", $"Serial range {start} - {end} is larger than your stock of {p.Description}.");
            return Enumerable.Range(0, (int)(last - first + 1)).Select(i => (first + i).ToString("D" + start.Length));
        }

        public Dictionary<string, object> GetSalesReport(Request r, Salesman s)
        {
            if (!DateTime.TryParseExact(r.StartDate, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out var start)
                || !DateTime.TryParseExact(r.EndDate, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out var end))
                throw new Refused("RPT0001", "Start and end dates must be given as yyyy-MM-dd.");
            var rows = Sales.Where(x => x.Salesman == s.UserName && x.Time.Date >= start && x.Time.Date <= end
                    && (string.IsNullOrEmpty(r.OwnerDealerCode) || x.MerchantCode == r.OwnerDealerCode))
                .GroupBy(x => (x.MerchantName, x.ProductId))
                .Select(g => (Row: g, Found: ProductOf(g.Key.ProductId.ToString())))
                .Select(x => new
                {
                    ProductName = x.Found.Product.Description,
                    ProductCategoryName = x.Found.Category.Description,
                    Merchant = x.Row.Key.MerchantName,
                    Quantity = x.Row.Sum(y => y.Quantity),
                    TotalAmount = x.Row.Sum(y => y.Amount)
                }).ToList();
            return Ok(rows.Count > 0 ? $"Sales from {r.StartDate} to {r.EndDate}." : $"No sales from {r.StartDate} to {r.EndDate}.", ("SalesReport", rows));
        }

        /// <summary>The serial's history with this salesman, oldest first; the last row tells where it is now (Event).</summary>
        public Dictionary<string, object> GetSerialTrackingReport(Request r, Salesman s)
        {
            var serial = r.SerialNumber?.Trim();
            var rows = Moves.Where(m => m.Serial == serial && m.Salesman == s.UserName).Select(m => (Move: m, Found: ProductOf(m.ProductId.ToString())))
                .Select(x => new
                {
                    ProductName = x.Found.Product.Description,
                    x.Found.Product.Amount,
                    x.Move.OrderId,
                    Network = x.Found.Category.Description,
                    Event = x.Move.Kind == "Sale" ? $"Sold to {MerchantOf(s, x.Move.Merchant).DealerName}"
                        : x.Move.Kind == "Return" ? $"Returned by {s.UserName}" : $"Consigned to {s.UserName}"
                }).ToList();
            if (rows.Count == 0)
                throw new Refused("RPT0002", $"Serial number '{serial}' is not found.");
            return Ok($"Serial number {serial}: {rows[^1].Event}.", ("SerialTrackingReport", rows));
        }

        public Dictionary<string, object> SetDealerActivity(Request r, Salesman s)
        {
            var merchant = MerchantOf(s, r.OwnerDealerCode);
            InRegion(merchant, r);
            Activities.Add(new Activity(s.UserName, merchant.DealerCode, r.OperationCode, r.ReserveInfo, DateTime.Now));
            return Ok(string.IsNullOrEmpty(r.ReserveInfo) ? $"Your visit to {merchant.DealerName} is recorded." : $"Your survey of {merchant.DealerName} is recorded.");
        }

        public Dictionary<string, object> Feedback(Request r, Salesman s)
        {
            var merchant = MerchantOf(s, r.OwnerDealerCode);
            if (string.IsNullOrWhiteSpace(r.Comment))
                throw new Refused("FDB0001", "The comment is empty.");
            Feedbacks.Add(new Note(s.UserName, merchant.DealerCode, r.Comment, DateTime.Now));
            return Ok($"Thank you, your feedback about {merchant.DealerName} is saved.");
        }

        public Dictionary<string, object> ChangePassword(Request r, Salesman s)
        {
            if (string.IsNullOrEmpty(r.NewPassword))
                throw new Refused("USR0030", "The new password is empty.");
            s.Password = r.NewPassword;
            return Ok("Your password is changed.");
        }

        public Dictionary<string, object> CreateOTP(Request r, Salesman none)
        {
            string digits(string x) => new string((x ?? "").Where(char.IsDigit).ToArray());
            var s = Data.Salesmen.FirstOrDefault(x => x.TellerCode == r.DealerCode && string.Equals(x.UserName, r.Username, StringComparison.OrdinalIgnoreCase)
                    && digits(r.Msisdn).Length > 0 && digits(x.PhoneNumber) == digits(r.Msisdn))
                ?? throw new Refused("USR0020", "Teller code, user name and phone number do not match.");
            var otp = Otps[s.UserName] = new Otp { Code = RandomNumberGenerator.GetInt32(1000000).ToString("D6"), Expires = DateTime.Now.AddMinutes(OtpMinutes) };
            // No SMS is sent from here; the code is only written to the service's console.
            Console.WriteLine($"SMS to {s.PhoneNumber}: your one-time password is {otp.Code} (valid {OtpMinutes} minutes).");
            return Ok($"A one-time password is sent to {s.PhoneNumber}.");
        }

        public Dictionary<string, object> ForgotPassword(Request r, Salesman none)
        {
            var s = Data.Salesmen.FirstOrDefault(x => x.TellerCode == r.DealerCode && string.Equals(x.UserName, r.Username, StringComparison.OrdinalIgnoreCase))
                ?? throw new Refused("USR0001", "Teller code or user name is wrong.");
            if (!Otps.TryGetValue(s.UserName, out var otp))
                throw new Refused("USR0021", "No one-time password was requested. Please request one.");
            if (otp.Used || otp.Expires < DateTime.Now || otp.Code != r.OneTimePassword?.Trim())
                throw new Refused("USR0022", "The one-time password is wrong, expired or already used.");
            if (string.IsNullOrEmpty(r.NewPassword))
                throw new Refused("USR0030", "The new password is empty.");
            otp.Used = true;
            s.Password = r.NewPassword;
            return Ok("Your password is set. Please log in with the new password.");
        }

        #endregion
    }
}
