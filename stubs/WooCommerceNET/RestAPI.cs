// Stand-in for the WooCommerceNET client (no registry serves it): a thin HTTP+JSON client of the
// WooCommerce v3 REST routes, with only the members the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace WooCommerceNET
{
    public class RestAPI
    {
        private static readonly HttpClient _http = new HttpClient();
        private readonly string _url, _key, _secret;
        private readonly bool _authorizedHeader;
        private readonly Func<string, string> _serializeFilter, _deserializeFilter;

        public RestAPI(string url, string key, string secret, bool authorizedHeader = true,
            Func<string, string> jsonSerializeFilter = null, Func<string, string> jsonDeserializeFilter = null)
        {
            _url = url.EndsWith("/") ? url : url + "/";
            _key = key;
            _secret = secret;
            _authorizedHeader = authorizedHeader;
            _serializeFilter = jsonSerializeFilter;
            _deserializeFilter = jsonDeserializeFilter;
        }

        /// <summary>
        /// Sends one request and returns the reply deserialized as T; a non-success status throws
        /// with the reply's text.
        /// </summary>
        public async Task<T> SendAsync<T>(HttpMethod method, string endpoint, Dictionary<string, string> parms = null, object body = null, bool withNulls = false)
        {
            var query = new Dictionary<string, string>(parms ?? new Dictionary<string, string>());
            // The key and secret go in the query string for any URL, whereas WooCommerceNET signs
            // plain-http requests with OAuth 1.0a and puts the pair in the query only over https.
            if (!_authorizedHeader)
            {
                query["consumer_key"] = _key;
                query["consumer_secret"] = _secret;
            }
            var uri = _url + endpoint;
            if (query.Count > 0)
                uri += "?" + string.Join("&", query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));

            using (var request = new HttpRequestMessage(method, uri))
            {
                if (_authorizedHeader)
                    request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
                        Convert.ToBase64String(Encoding.UTF8.GetBytes(_key + ":" + _secret)));
                if (body != null)
                {
                    var json = JsonConvert.SerializeObject(body, new JsonSerializerSettings
                    {
                        NullValueHandling = withNulls ? NullValueHandling.Include : NullValueHandling.Ignore
                    });
                    if (_serializeFilter != null)
                        json = _serializeFilter(json);
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }
                using (var response = await _http.SendAsync(request))
                {
                    var text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                        throw new Exception(text);
                    if (_deserializeFilter != null)
                        text = _deserializeFilter(text);
                    return JsonConvert.DeserializeObject<T>(text);
                }
            }
        }
    }
}
