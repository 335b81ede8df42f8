// Stand-in for the WordPressPCL client (no registry serves it): a thin HTTP+JSON client of the
// WordPress REST routes the app calls (JWT token, media, custom routes), called members only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WordPressPCL.Models;

namespace WordPressPCL
{
    public class WordPressClient
    {
        internal readonly HttpClient Http = new HttpClient();
        internal readonly string Uri;
        private string _token;

        public WordPressClient(string wordPressUri)
        {
            Uri = wordPressUri.EndsWith("/") ? wordPressUri : wordPressUri + "/";
            Media = new MediaApi(this);
            CustomRequest = new CustomRequestApi(this);
        }

        public AuthMethod AuthMethod { get; set; }
        public MediaApi Media { get; }
        public CustomRequestApi CustomRequest { get; }

        public async Task RequestJWToken(string username, string password)
        {
            var body = JsonConvert.SerializeObject(new { username, password });
            var reply = await Send(HttpMethod.Post, "jwt-auth/v1/token", new StringContent(body, Encoding.UTF8, "application/json"), false);
            _token = JObject.Parse(reply).Value<string>("token");
        }

        public async Task<bool> IsValidJWToken()
        {
            if (string.IsNullOrEmpty(_token))
                return false;
            try
            {
                await Send(HttpMethod.Post, "jwt-auth/v1/token/validate", null, true);
                return true;
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }

        internal async Task<string> Send(HttpMethod method, string route, HttpContent content, bool useAuth)
        {
            using (var request = new HttpRequestMessage(method, Uri + route) { Content = content })
            {
                if (useAuth && AuthMethod == AuthMethod.JWT && _token != null)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                using (var response = await Http.SendAsync(request))
                {
                    var text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                        throw new HttpRequestException(text);
                    return text;
                }
            }
        }
    }

    public class MediaApi
    {
        private readonly WordPressClient _client;
        internal MediaApi(WordPressClient client) { _client = client; }

        /// <summary>
        /// The embed flag is ignored, so no _embed is added and replies carry no embedded objects,
        /// unlike WordPressPCL, which asks for them when the flag is true.
        /// </summary>
        public async Task<IEnumerable<MediaItem>> GetAll(bool embed = false, bool useAuth = false)
        {
            var list = new List<MediaItem>();
            for (int page = 1; ; page++)
            {
                var items = JsonConvert.DeserializeObject<List<MediaItem>>(
                    await _client.Send(HttpMethod.Get, $"wp/v2/media?per_page=100&page={page}", null, useAuth));
                list.AddRange(items);
                if (items.Count < 100)
                    return list;
            }
        }

        public async Task<MediaItem> Create(Stream fileStream, string filename)
        {
            var content = new StreamContent(fileStream);
            content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = filename };
            // Every upload is sent as application/octet-stream, whereas WordPressPCL sets the type
            // from the file name's extension.
            content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            return JsonConvert.DeserializeObject<MediaItem>(await _client.Send(HttpMethod.Post, "wp/v2/media", content, true));
        }
    }

    public class CustomRequestApi
    {
        private readonly WordPressClient _client;
        internal CustomRequestApi(WordPressClient client) { _client = client; }

        /// <summary>
        /// embed is ignored here too, as in MediaApi.GetAll.
        /// </summary>
        public async Task<TClass> Get<TClass>(string route, bool embed = false, bool useAuth = false)
        {
            return JsonConvert.DeserializeObject<TClass>(await _client.Send(HttpMethod.Get, route, null, useAuth));
        }
    }
}
