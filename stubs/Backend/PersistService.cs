// Part of the backend stand-in: the persistence service behind the app's RestAdapter. Units are
// kept per store (Name) and found by Uid; a new unit gets the next Id of its store, and every
// save stamps LastMod. Replies are RestResult objects whose Result is the gzip-compressed JSON of
// the unit or list, as the app's Serializzatore reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public class PersistService
    {
        private readonly string _folder;
        private readonly Dictionary<string, JsonStore> _stores = new Dictionary<string, JsonStore>();

        public PersistService(string folder) { _folder = folder; }

        private JsonStore Store(string name)
        {
            if (!_stores.TryGetValue(name, out var store))
                _stores[name] = store = new JsonStore(_folder, name);
            return store;
        }

        private static JObject Find(JsonStore store, string uid) =>
            store.Items.FirstOrDefault(o => string.Equals((string)o["Uid"], uid, StringComparison.OrdinalIgnoreCase));

        public async Task Handle(HttpContext ctx, string route)
        {
            var parts = route.Split('/');
            string key, messaggio = null;
            JToken result = null;
            string body = ctx.Request.Method == "POST" ? await new StreamReader(ctx.Request.Body).ReadToEndAsync() : null;

            lock (_stores)
            {
                if (parts.Length == 3 && parts[0] == "READ" && parts[1] == "NAME")
                {
                    key = "ReadListResult";
                    result = new JArray(Store(parts[2]).Items);
                }
                else if (parts.Length == 5 && parts[0] == "READ" && parts[1] == "NAME" && parts[3] == "GUID")
                {
                    key = "ReadResult";
                    result = Find(Store(parts[2]), parts[4]);
                    messaggio = result == null ? "Not found" : "OK";
                }
                else if (parts.Length == 5 && parts[0] == "DELETE" && parts[1] == "NAME" && parts[3] == "GUID")
                {
                    key = "DeleteResult";
                    var store = Store(parts[2]);
                    var unit = Find(store, parts[4]);
                    if (unit != null)
                    {
                        store.Items.Remove(unit);
                        store.Save();
                    }
                    messaggio = unit == null ? "Not found" : "OK";
                }
                else if (route == "SAVE" && body != null)
                {
                    key = "SaveResult";
                    var unit = JObject.Parse((string)JObject.Parse(body)["pu"]["Messaggio"]);
                    var store = Store((string)unit["Name"]);
                    var old = Find(store, (string)unit["Uid"]);
                    unit["Id"] = old != null ? old["Id"] : store.NextId("Id");
                    unit["LastMod"] = DateTime.Now;
                    if (old != null)
                        store.Items[store.Items.IndexOf(old)] = unit;
                    else
                        store.Items.Add(unit);
                    store.Save();
                    result = unit;
                    messaggio = "OK";
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                    return;
                }
            }

            var reply = new JObject { [key] = new JObject { ["Result"] = result == null ? null : Compress(result), ["Messaggio"] = messaggio } };
            ctx.Response.ContentType = "application/json";
            await ctx.Response.WriteAsync(reply.ToString(Formatting.None));
        }

        private static JToken Compress(JToken value)
        {
            var data = Encoding.UTF8.GetBytes(value.ToString(Formatting.None));
            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionLevel.Fastest))
                    gz.Write(data, 0, data.Length);
                return new JValue(ms.ToArray());
            }
        }
    }
}
