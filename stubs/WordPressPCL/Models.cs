// Stand-in models of WordPressPCL: the media fields the app reads, named as WordPress sends them.
using Newtonsoft.Json;

namespace WordPressPCL.Models
{
    public enum AuthMethod { Basic, JWT }

    public class MediaItem
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("title")] public Title Title { get; set; }
        [JsonProperty("alt_text")] public string AltText { get; set; }
        [JsonProperty("source_url")] public string SourceUrl { get; set; }
    }

    public class Title
    {
        [JsonProperty("rendered")] public string Rendered { get; set; }
    }
}
