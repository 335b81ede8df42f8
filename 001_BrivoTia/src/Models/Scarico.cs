/*
 * Records one withdrawal from a lot, linking it to a customer, a document and a weighing, together
 * with pieces, net weight, unit price, cause and date. Stock sums these records for residual
 * quantity and revenue.
 */
using System;
using Newtonsoft.Json;

namespace BrivoTia.Models
{
    public class Scarico : Item
    {
        public string IdLotto { get; set; }
        public string IdLottoOrdinato { get; set; }
        public string IdCliente { get; set; }
        public string IdDocumento { get; set; }
        public string IdPesata { get; set; }
        public decimal Pezzi { get; set; }
        public decimal PesoNetto { get; set; }
        public decimal Prezzo { get; set; }
        public CausalePesata Causale { get; set; }
        public DateTime Data { get; set; }

        /// <summary>
        /// Not persisted, so it is empty after loading.
        /// </summary>
        [JsonIgnore]
        public string Taglia { get; set; }

        [JsonIgnore]
        public string DataString
        {
            get
            {
                // Years before 2020, including the default date of an unset record, show as an
                // empty string. Otherwise the short date follows the current culture.
                return this.Data.Year < 2020 ? "" : this.Data.ToShortDateString();
            }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }

            set
            {
                // Stores through the base class, then raises Text explicitly.
                base.Text = value;
                OnPropertyChanged("Text");
            }
        }
    }
}
