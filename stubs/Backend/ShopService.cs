// Part of the backend stand-in: the web shop's REST routes that the app calls, WooCommerce v3
// (products and their variations, categories, attributes and terms, orders, customers) and
// WordPress (JWT token, media, product_brand, shop-tools/v1/assegna-brand). The server gives the
// ids; each collection is a JSON file in the data folder, which a person may edit to seed it,
// or POST to the same routes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public class ShopService
    {
        private readonly string _folder;
        private readonly Dictionary<string, JsonStore> _stores = new Dictionary<string, JsonStore>();
        private readonly HashSet<string> _tokens = new HashSet<string>();

        public ShopService(string folder) { _folder = folder; }

        private JsonStore Store(string name)
        {
            if (!_stores.TryGetValue(name, out var store))
                _stores[name] = store = new JsonStore(_folder, name);
            return store;
        }

        private static readonly JsonMergeSettings Merge = new JsonMergeSettings
        {
            MergeArrayHandling = MergeArrayHandling.Replace,
            MergeNullValueHandling = MergeNullValueHandling.Merge
        };

        /// <summary>
        /// A collection's routes: list (paged by per_page and page, 10 by default, and kept to
        /// the states a status parameter names, "any" or none for all), add, read, change and
        /// delete by id. The extra fields are set on each object it lists or adds.
        /// </summary>
        private (int, JToken) Collection(JsonStore store, string method, string id, IQueryCollection query, JObject body, JObject extra = null)
        {
            Func<JObject, bool> mine = o => extra == null || extra.Properties().All(p => JToken.DeepEquals(o[p.Name], p.Value));
            if (id == null && method == "GET")
            {
                int perPage = int.TryParse(query["per_page"], out var pp) ? pp : 10;
                int page = int.TryParse(query["page"], out var pg) ? pg : 1;
                string status = query["status"];
                var stati = string.IsNullOrEmpty(status) || status == "any" ? null : status.Split(',');
                return (200, new JArray(store.Items.Where(mine).Where(o => stati == null || stati.Contains((string)o["status"]))
                    .Skip((page - 1) * perPage).Take(perPage)));
            }
            if (id == null && method == "POST")
            {
                body["id"] = store.NextId();
                if (extra != null)
                    body.Merge(extra);
                store.Items.Add(body);
                store.Save();
                return (201, body);
            }
            var item = store.Items.Where(mine).FirstOrDefault(o => (string)o["id"] == id);
            if (item == null)
                return (404, new JObject { ["code"] = "woocommerce_rest_invalid_id", ["message"] = "Invalid ID." });
            if (method == "PUT" || method == "POST")
            {
                body.Remove("id");
                item.Merge(body, Merge);
                store.Save();
            }
            else if (method == "DELETE")
            {
                store.Items.Remove(item);
                store.Save();
            }
            return (200, item);
        }

        public async Task Handle(HttpContext ctx, string route)
        {
            var method = ctx.Request.Method;
            var query = ctx.Request.Query;
            JObject body = null;
            byte[] upload = null;
            if (method == "POST" || method == "PUT")
            {
                if (route == "wp/v2/media")
                {
                    using (var ms = new MemoryStream())
                    {
                        await ctx.Request.Body.CopyToAsync(ms);
                        upload = ms.ToArray();
                    }
                }
                else
                {
                    var text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                    body = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                }
            }

            int status;
            JToken reply;
            Match m;
            lock (_stores)
            {
                if ((m = Regex.Match(route, @"^wc/v3/products/(\d+)/variations(?:/(\d+))?$")).Success)
                {
                    var parent = m.Groups[1].Value;
                    (status, reply) = Store("products").Items.Any(o => (string)o["id"] == parent)
                        ? Collection(Store("variations"), method, Id(m.Groups[2]), query, body, new JObject { ["parent_id"] = int.Parse(parent) })
                        : (404, new JObject { ["code"] = "woocommerce_rest_product_invalid_id", ["message"] = "Invalid ID." });
                }
                else if ((m = Regex.Match(route, @"^wc/v3/products/attributes/(\d+)/terms(?:/(\d+))?$")).Success)
                    (status, reply) = Collection(Store("terms"), method, Id(m.Groups[2]), query, body, new JObject { ["attribute_id"] = int.Parse(m.Groups[1].Value) });
                else if ((m = Regex.Match(route, @"^wc/v3/products/(categories|attributes)(?:/(\d+))?$")).Success)
                    (status, reply) = Collection(Store(m.Groups[1].Value), method, Id(m.Groups[2]), query, body);
                else if ((m = Regex.Match(route, @"^wc/v3/(products|orders|customers)(?:/(\d+))?$")).Success)
                {
                    (status, reply) = Collection(Store(m.Groups[1].Value), method, Id(m.Groups[2]), query, body);
                    if (m.Groups[1].Value == "products" && method == "DELETE" && status == 200)
                    {
                        Store("variations").Items.RemoveAll(o => (string)o["parent_id"] == m.Groups[2].Value);
                        Store("variations").Save();
                    }
                }
                else if ((m = Regex.Match(route, @"^wp/v2/(product_brand)(?:/(\d+))?$")).Success)
                    (status, reply) = Collection(Store(m.Groups[1].Value), method, Id(m.Groups[2]), query, body);
                else if (route == "wp/v2/media" && method == "GET")
                    (status, reply) = Collection(Store("media"), method, null, query, null);
                else if (route == "wp/v2/media" && method == "POST")
                    (status, reply) = Authorized(ctx) ? AddMedia(ctx, upload) : (401, Error("rest_cannot_create", "Not allowed."));
                else if (route == "jwt-auth/v1/token" && method == "POST")
                {
                    var token = Guid.NewGuid().ToString("N");
                    _tokens.Add(token);
                    (status, reply) = (200, new JObject { ["token"] = token, ["user_nicename"] = (string)body["username"] });
                }
                else if (route == "jwt-auth/v1/token/validate" && method == "POST")
                    (status, reply) = Authorized(ctx) ? (200, new JObject { ["code"] = "jwt_auth_valid_token" }) : (403, Error("jwt_auth_invalid_token", "Invalid token."));
                else if (route == "shop-tools/v1/assegna-brand" && method == "POST")
                    (status, reply) = AssegnaBrand(query["product_id"], query["brand"]);
                else
                    (status, reply) = (404, Error("rest_no_route", "No route was found matching the URL and request method."));
            }

            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            await ctx.Response.WriteAsync(reply.ToString(Formatting.None));
        }

        private static string Id(Group g) => g.Success ? g.Value : null;

        private static JObject Error(string code, string message) => new JObject { ["code"] = code, ["message"] = message };

        private bool Authorized(HttpContext ctx)
        {
            var auth = (string)ctx.Request.Headers["Authorization"];
            return auth != null && auth.StartsWith("Bearer ") && _tokens.Contains(auth.Substring(7));
        }

        private (int, JToken) AddMedia(HttpContext ctx, byte[] data)
        {
            var name = Path.GetFileName(Microsoft.Net.Http.Headers.ContentDispositionHeaderValue.Parse((string)ctx.Request.Headers["Content-Disposition"]).FileName.Value.Trim('"'));
            var store = Store("media");
            int id = store.NextId();
            var folder = Path.Combine(_folder, "media-files", id.ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, name), data);
            var item = new JObject
            {
                ["id"] = id,
                ["title"] = new JObject { ["rendered"] = Path.GetFileNameWithoutExtension(name) },
                ["alt_text"] = "",
                ["source_url"] = $"{ctx.Request.Scheme}://{ctx.Request.Host}/media-files/{id}/{Uri.EscapeDataString(name)}"
            };
            store.Items.Add(item);
            store.Save();
            return (201, item);
        }

        private (int, JToken) AssegnaBrand(string productId, string brand)
        {
            var product = Store("products").Items.FirstOrDefault(o => (string)o["id"] == productId);
            if (product == null || string.IsNullOrEmpty(brand))
                return (400, Error("invalid", "Prodotto o brand non valido"));
            var brands = Store("product_brand");
            var found = brands.Items.FirstOrDefault(o => (string)o["name"] == brand);
            if (found == null)
            {
                found = new JObject { ["id"] = brands.NextId(), ["name"] = brand };
                brands.Items.Add(found);
                brands.Save();
            }
            product["brands"] = new JArray(new JObject { ["id"] = found["id"], ["name"] = brand });
            Store("products").Save();
            return (200, product);
        }

        /// <summary>
        /// Serves an uploaded file back at its source_url.
        /// </summary>
        public async Task Media(HttpContext ctx, string id)
        {
            var folder = Path.Combine(_folder, "media-files", id);
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder).FirstOrDefault() : null;
            if (file == null)
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            await ctx.Response.SendFileAsync(file);
        }
    }
}
