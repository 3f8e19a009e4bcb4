/*
 * Sends HTTP GET and POST requests and turns the JSON response body into a T, reporting success
 * through the ReqOpResult flag instead of throwing. Each call resets the flag to false, builds a
 * fresh HttpClient through GetClient, and forms the URL by joining endpoint and param. Exceptions
 * are caught and swallowed, so on failure the caller gets default(T) and must check ReqOpResult
 * after awaiting. The flag belongs to the instance, so overlapping calls on one instance overwrite
 * each other's outcome.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SelteFen.Provider
{
    public class ServiceManager<T>
    {
        public ServiceManager()
        {
        }

        /// <summary>
        /// Is true after a call only when the response had status 200 and its body was deserialized
        /// into T. It stays false after any other status, a timeout or an exception.
        /// </summary>
        internal bool ReqOpResult;

        private readonly int timeOut = 10;

        /// <summary>
        /// Creates a new client for every request, with a 10-second timeout. Its default headers
        /// are cleared, so the caller's Accept header is the only one added.
        /// </summary>
        private async Task<HttpClient> GetClient()
        {
            var client = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(timeOut)
            };
            client.DefaultRequestHeaders.Clear();
            return client;
        }

        public async Task<T> Get(string param, string endpoint)
        {
            ReqOpResult = false;
            T result = default;

            try
            {
                var client = await GetClient();

                client.DefaultRequestHeaders.Add("Accept", "application/json");

                // The URL is plain string concatenation with no separator added: endpoint
                // "api/items/" with param "5" gives "api/items/5".
                var res = await client.GetAsync(endpoint + param);

                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var json = await res.Content.ReadAsStringAsync();
                    dynamic jsondata = JsonConvert.DeserializeObject(json);

                    if (jsondata.returncode == "100")
                    {
                        ReqOpResult = true;
                    }
                   

                    // A status-200 body that does not match T makes this throw. The catch below
                    // then returns default(T) with ReqOpResult still false.
                    result = JsonConvert.DeserializeObject<T>(json);

                    ReqOpResult = true;
                }
                else
                {
                    ReqOpResult = false;
                }
            }

            catch (Exception)
            {
            }

            // Returns default(T) when the request did not succeed, which is null for reference
            // types.
            return result;
        }

        /// <summary>
        /// Serializes model as a UTF-8 JSON body. Status 503 and every other non-200 status leave
        /// ReqOpResult false and the result as default(T).
        /// </summary>
        public async Task<T> Post<K>(string param, K model, string endpoint)
        {
            ReqOpResult = false;
            T result = default;

            try
            {
                var client = await GetClient();
                client.DefaultRequestHeaders.Add("Accept", "application/json");

                var res = await client.PostAsync(endpoint + param,
                    new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json"));

                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result = JsonConvert.DeserializeObject<T>(await res.Content.ReadAsStringAsync());

                    ReqOpResult = true;
                }
                else if (res.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
                {
                    ReqOpResult = false;
                }
                else
                {
                    ReqOpResult = false;
                }
            }
            catch (TimeoutException)
            {
            }
            catch (Exception)
            {
            }

            return result;
        }
    }
}
