/*
 * Models a service line billed by quantity: the taxable amount is Quanto times Prezzo, and VAT
 * comes from the CodiceIVA rate. DocumentoBase sums both over its Servizi.
 */
namespace BrivoTia.Models
{
    public class Servizio : Prodotto
    {
        private decimal _prezzo;
        /// <summary>
        /// Hides Prodotto.Prezzo with its own field, so code that holds a Prodotto reference reads
        /// the WooCommerce sale price instead.
        /// </summary>
        public decimal Prezzo
        {
            get
            {
                return this._prezzo;
            }
            set
            {
                this._prezzo = value;
                OnPropertyChanged("Imponibile");
            }
        }

        public decimal Quanto { get; set; }

        public decimal Imponibile
        {
            get
            {
                return this.Quanto * this.Prezzo;
            }
        }

        public decimal IVA
        {
            get
            {
                // For example, 3 units at 10 give a taxable 30, and a rate of 22 gives VAT of 6.6.
                return this.Imponibile * this.CodiceIVA.PercentualeIVA / 100M;
            }
        }
    }
}
