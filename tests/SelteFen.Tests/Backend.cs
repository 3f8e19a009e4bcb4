using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Android.StandIn;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SelteFenService;

namespace SelteFen.Tests
{
    /// <summary>
    /// The service started in-process on a free loopback port, and the app booted on the stand-in
    /// phone with its settings in a temporary folder pointing at it.
    /// </summary>
    public sealed class Backend : IAsyncDisposable
    {
        public static readonly object[] Ahmed = { "T1001", "5001", "ahmed", "Pass1234" };

        readonly WebApplication app;
        public string Url { get; }
        public string DataDir { get; } = Directory.CreateTempSubdirectory().FullName;
        public Store Store => app.Services.GetRequiredService<Store>();

        Backend(WebApplication app)
        {
            this.app = app;
            Url = app.Urls.First() + "/";
            Settings = new JsonObject { ["BaseServiceEndpoint"] = Url };
        }

        public static async Task<Backend> Start(params string[] args)
        {
            var app = Service.Create(new[] { "--urls", "http://127.0.0.1:0" }.Concat(args).ToArray());
            await app.StartAsync();
            return new Backend(app);
        }

        /// <summary>The app's settings file as the next boot will read it.</summary>
        public JsonObject Settings { get; }

        public string Setting(string key) => Read()[key]?.GetValue<string>();

        JsonObject Read() => JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "settings.json"))).AsObject();

        /// <summary>Removes settings from the app's file, as on a phone that never stored them.</summary>
        public void Forget(params string[] keys)
        {
            var settings = Read();
            foreach (var key in keys)
                settings.Remove(key);
            File.WriteAllText(Path.Combine(DataDir, "settings.json"), settings.ToJsonString());
        }

        /// <summary>Boots the app; the settings file is written first on the first boot only.</summary>
        public Handset Boot()
        {
            var file = Path.Combine(DataDir, "settings.json");
            if (!File.Exists(file))
                File.WriteAllText(file, Settings.ToJsonString());
            return Handset.Boot(DataDir);
        }

        /// <summary>Boots and logs in from the login page as a user does.</summary>
        public Handset LogIn(bool remember = false, object[] who = null)
        {
            var phone = Boot();
            who ??= Ahmed;
            phone.Run($"type entryTerminalCode {who[0]}");
            phone.Run($"type entryTellerCode {who[1]}");
            phone.Run($"type entryUserName {who[2]}");
            phone.Run($"type entryPassword {who[3]}");
            if (remember)
                phone.Run("tap checkbox");
            phone.Run("tap imgLogin");
            return phone;
        }

        /// <summary>Posts a request to the service as the app does and returns the answer.</summary>
        public async Task<JsonObject> Post(string name, object body)
        {
            using var client = new HttpClient();
            var answer = await client.PostAsJsonAsync(Url + name, body);
            return JsonNode.Parse(await answer.Content.ReadAsStringAsync()).AsObject();
        }

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }
    }
}
