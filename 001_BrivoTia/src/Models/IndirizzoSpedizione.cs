/*
 * Shipping address record with a verification flag and formatted views for display.
 */
using Newtonsoft.Json;

namespace BrivoTia.Models
{
    public class IndirizzoSpedizione:Item
    {
        public string Nome { get; set; }
        public string Indirizzo { get; set; }
        public string Indirizzo2 { get; set; }
        public string Citta { get; set; }
        public string Posizione { get; set; }
        public string CAP { get; set; }
        public string Provincia { get; set; }
        public string Paese { get; set; }
        private bool _indirizzoVerificato = false;
        public bool IndirizzoVerificato
        {
            get => _indirizzoVerificato;
            // Raises change events for both the flag and its negation so that bindings on
            // IndirizzoNonVerificato refresh too. The events fire even when the value is
            // unchanged.
            set
            {
                _indirizzoVerificato = value;
                OnPropertyChanged("IndirizzoNonVerificato");
                OnPropertyChanged("IndirizzoVerificato");
            }
        }
        [JsonIgnore] public bool IndirizzoNonVerificato { get => !IndirizzoVerificato; }
        public string Note { get; set; }
        /// <summary>
        /// Adds the second address line after a \r only when it is non-empty.
        /// </summary>
        [JsonIgnore] public string IndirizzoString { get { if (string.IsNullOrEmpty(Indirizzo2)) return Indirizzo; else return Indirizzo + "\r" + Indirizzo2; } }
        [JsonIgnore] public override string Text { get => Nome; }
        /// <summary>
        /// Joins address, CAP, city, province and country across three \r-separated lines.
        /// </summary>
        [JsonIgnore] public override string Description { get => $"{Indirizzo}\r {CAP} - {Citta} ({Provincia})\r{Paese}"; }
    }
}
