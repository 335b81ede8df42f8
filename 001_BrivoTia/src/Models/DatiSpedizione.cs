using System;
using Newtonsoft.Json;

namespace BrivoTia.Models
{
    /// <summary>
    /// Dati di spedizione delle merci acquistate
    /// </summary>
    public class DatiSpedizione
    {
        /// <summary>
        /// Inizializza l'oggetto assegnando come come data e ora ritiro merci quella corrente
        /// </summary>
        public DatiSpedizione()
        {
            // Date and time are kept separately; Data recombines them.
            DataRitiro = DateTime.Today;
            OraRitiro = DateTime.Now.TimeOfDay;
        }
        /// <summary>
        /// Descrizione dell'aspetto esteriore delle merci acquistate
        /// </summary>
        public string AspettoEsteriore { get; set; }
        /// <summary>
        /// Peso netto della merce
        /// </summary>
        public decimal PesoNetto { get; set; }
        /// <summary>
        /// Peso lordo della merce
        /// </summary>
        public decimal PesoLordo{ get; set; }
        /// <summary>
        /// Numero dei colli spediti
        /// </summary>
        public decimal NumeroColli { get; set; }
        /// <summary>
        /// Data prevista per il ritiro dei prodotti acquistati
        /// </summary>
        public DateTime DataRitiro { get; set; }
        /// <summary>
        /// Ora prevista per il ritiro dei prodotti acquistati
        /// </summary>
        public TimeSpan OraRitiro { get; set; }
        /// <summary>
        /// Tipologia di trasporto preferita
        /// </summary>
        public Trasporto Trasporto { get; set; }
        /// <summary>
        /// Vettore da utilizzare per la spedizione
        /// </summary>
        public Vettore Vettore { get; set; }
        /// <summary>
        /// Indirizzo di spedizione
        /// </summary>
        public IndirizzoSpedizione Spedizione { get; set; }
        /// <summary>
        /// Porto 
        /// </summary>
        public string Porto { get; set; }
        /// <summary>
        /// Annotazioni aggiuntive relative alla spedizione dei prodotrti
        /// </summary>
        public string Annotazioni { get; set; }
        /// <summary>
        /// Restituisce la data completa relativa al ritiro delle merci
        /// </summary>
        [JsonIgnore] public DateTime Data { get { return DataRitiro.AddTicks(OraRitiro.Ticks); } }
    }
}
