/*
 * Common base for persisted records: id, numeric code, display text and save data. OptOut
 * serializes every public member unless it is marked JsonIgnore.
 */
using System;
using Newtonsoft.Json;

namespace BrivoTia.Models
{
    [JsonObject(MemberSerialization.OptOut)]
    public class Item : ObservableObject
    {

        public virtual int NumCode { get; set; }
        public string Id { get; set; }
        public virtual string Text { get; set; }
        public virtual string Description { get; set; }
        public DateTime LastSaved { get; set; }
        public string IdOperazione { get; set; }
        public string Archivied { get; set; }
        [JsonIgnore] public virtual DateTime? DataRiferimento { get => default; }
        /// <summary>
        /// Orders by Text. A null Text gives 0, and a null item or null text is compared as an
        /// empty string.
        /// </summary>
        public virtual int CompareTo(Item item)
        {
            return Text?.CompareTo(item?.Text ?? "") ?? 0;
        }
    }
}
