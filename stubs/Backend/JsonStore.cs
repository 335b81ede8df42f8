// Part of the backend stand-in: a named list of JSON objects kept in one file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public class JsonStore
    {
        private readonly string _path;
        public List<JObject> Items { get; }

        public JsonStore(string folder, string name)
        {
            Directory.CreateDirectory(folder);
            _path = Path.Combine(folder, name + ".json");
            Items = File.Exists(_path) ? JsonConvert.DeserializeObject<List<JObject>>(File.ReadAllText(_path)) : new List<JObject>();
        }

        public int NextId(string key = "id") => Items.Select(o => (int?)o[key] ?? 0).DefaultIfEmpty(0).Max() + 1;

        public void Save() => File.WriteAllText(_path, JsonConvert.SerializeObject(Items, Formatting.Indented));
    }
}
