/*
 * Represents one line of an order or weighing: a lot reference plus package count, net weight and
 * unit price, with totals and display strings derived from the referenced lot. The Lotto is
 * resolved lazily, trying the cached instance, then the serialized LottoBackup copy, then
 * AppManager.Lotti by IdLotto, so a line read back from JSON works even when that lot cannot be
 * found. Most derived members dereference Lotto, so they expect it to resolve.
 */
using System;
using Newtonsoft.Json;

namespace BrivoTia.Models
{
    [JsonObject(MemberSerialization.OptOut)]
    public class LottoOrdinato : Item
    {
        private string _idlotto;
        private Lotto _lotto;
        public string IdLotto { 
            get => _idlotto;
            set
            {
                _idlotto = value;
            }
        }

        /// <summary>
        /// Serialized alongside IdLotto; the Lotto setter keeps it equal to the assigned lot.
        /// </summary>
        public Lotto LottoBackup { get; set; }
        [JsonIgnore]
        public Lotto Lotto
        {
            get
            {
                if (_lotto == null) {
                    _lotto = LottoBackup;
                }
                // A null lookup result leaves _lotto null, so the lookup is retried on the next
                // read.
                if(_lotto == null)
                    _lotto = AppManager.Lotti.GetLotto(_idlotto);
                return _lotto;
            }
            set
            {
                // Assigning a lot also updates the backup and the id; the value must not be null,
                // because its Id is read.
                _lotto = value;
                LottoBackup = _lotto;
                _idlotto = _lotto.Id;
            }
        }
        [JsonIgnore]
        public LottoOrdinato Ordinato => this;
        public decimal NumeroColli { get; set; }
        
        public decimal Netto { get; set; }
        [JsonIgnore]
        public decimal Lordo { get => Netto + Lotto.Tara*NumeroColli; }
        public decimal Prezzo { get; set; }
        public decimal UltimoPrezzoArticolo { get; set; }
        [JsonIgnore]
        public decimal Imponibile
        {
            get {
                // Treats Prezzo as a VAT-inclusive price per package and removes the VAT: 2
                // packages at 11 with 10% VAT give 22 / 1.1 = 20, and IVA below gives 2. Requires
                // the lot to have a VAT code.
                return NumeroColli * Prezzo / (1.0m + Lotto.CodiceIVA.PercentualeIVA / 100.0m);
            }
        }
        [JsonIgnore]
        public decimal IVA
        {
            get {
                return Imponibile * Lotto.CodiceIVA.PercentualeIVA / 100m;
            }
        }
        [JsonIgnore]
        public string Titolo1 {
            get
            {
                return $"{Lotto.CodiceArticolo} - {Lotto.DescArticolo}";
            }
            // The assigned value is discarded; assigning anything to Titolo1 only re-announces
            // every display property of the line.
            set
            {
                OnPropertyChanged(nameof(Titolo1));
                OnPropertyChanged(nameof(Titolo2));
                OnPropertyChanged(nameof(Titolo3));
                OnPropertyChanged(nameof(Dettaglio1));

                OnPropertyChanged(nameof(Dettaglio2));

                OnPropertyChanged(nameof(Dettaglio3));

                OnPropertyChanged(nameof(Costi1));

                OnPropertyChanged(nameof(Costi2));

                OnPropertyChanged(nameof(Costi3));

                OnPropertyChanged(nameof(Ordinato));

                OnPropertyChanged(nameof(TextColor));
            }
        }
        [JsonIgnore]
        public string Titolo2
        {
            get=> Lotto.Text;
        }
        [JsonIgnore]
        public string Titolo3
        {
            get=> Lotto.Description;
        }
        [JsonIgnore]
        public string Dettaglio1
        {
            get => $"Quantità: {NumeroColli}";
        }
        [JsonIgnore]
        public string Dettaglio2
        {
            get => $"Imponibile: {Imponibile:c}";
        }
        [JsonIgnore]
        public string Dettaglio3
        {
            get => $"Imballo: {Lotto.CodiceImballo} - Tara: {Lotto.Tara}kg - n°: {NumeroColli}";
        }
        [JsonIgnore]
        public string Costi1
        {
            get
            {
                // The last article price is shown on a second line, after \r, only when it is
                // positive.
                if( UltimoPrezzoArticolo>0)
                    return $"Prezzo: {Prezzo:c}\rUltimo prezzo art: {UltimoPrezzoArticolo:c}";
                else
                    return $"Prezzo: {Prezzo:c}" ;
            }
        }
        [JsonIgnore]
        public string Costi2
        {
            get => $"Costo: {Lotto?.Costo:c}" + Costi3;
        }
        [JsonIgnore]
        public string Costi3
        {
            get {
                // Markup of the line price over the lot cost, rounded to a whole percent: Prezzo 3
                // and cost 2 give 50%. No markup text appears when the cost is zero or negative;
                // Ricarico below gives the same value unrounded.
                if (Lotto.Costo <= 0)
                    return "";
                else
                    return $" Ricarico: {100m * (Prezzo / Lotto.Costo - 1m):n0}%";
            }
        }
        [JsonIgnore]
        public decimal Ricarico { get {
                if (Lotto.Costo <= 0)
                    return 0;
                else
                return 100m * (Prezzo / Lotto.Costo - 1m);
            } }



        [JsonIgnore]
        public string Categoria { get {
                if (!String.IsNullOrEmpty(Lotto?.Categoria??""))
                    return "Categoria: " + Lotto.Categoria;
                else
                    return "";
            } set {
                
            } }
        [JsonIgnore]
        public Xamarin.Forms.Color TextColor {
            get
            {
                // Red marks a line priced below the lot's suggested price.
                if (Lotto != null && Prezzo < Lotto.PrezzoConsigliato)
                    return Xamarin.Forms.Color.Red;
                else
                    return Xamarin.Forms.Color.Default;
            } 
        }
    }
}
