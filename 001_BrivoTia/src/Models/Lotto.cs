/*
 * Models a stock lot: quantity on hand, packaging tare, cost, discount, VAT code and list prices,
 * with most figures derived on each read rather than stored. Setters of the stored inputs (cost,
 * quantity, discount, codes, packaging) raise change notifications for the derived display strings
 * that read them, so bound views refresh. Price-list data comes from a stock record looked up by
 * BarCode through AppManager.Magazzino on the first read of InfoListino or any Ricarico getter.
 * The result of Duplica replaces it, and any list price that is zero is given Prezzo. It is then
 * cached in _stock, and nothing here clears it.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace BrivoTia.Models
{
    /// <summary>
    /// Opt-out serialization writes every public property to JSON unless it is marked JsonIgnore,
    /// so the derived values below are left out and stored inputs such as QuantoDisponibile and
    /// Costo round-trip.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class Lotto : Item
    {
        private string _idArticolo;
        /// <summary>
        /// Single backing store for the quantity: QuantoDisponibile, Quanto and Pesata all read and
        /// write it, so setting any one of them changes the other two.
        /// </summary>
        private decimal _quantita;
        private string _idFornitore;
        private string _idImballo;
        private decimal _prezzoConsigliato;
        private decimal _costo;
        private decimal _sconto;
        private int _lottoCode;
        /// <summary>
        /// Stays null until it is assigned or until the CodiceIVA getter fills it with a default.
        /// </summary>
        private CodiceIVA _codIva = null;
        /// <summary>
        /// Cache of the stock record found by BarCode, filled lazily by InfoListino and the
        /// Ricarico getters; while no stock matches it stays null, so each read repeats the lookup.
        /// </summary>
        private Stock _stock = null;
        public Lotto() : base()
        {
            // Calibro starts as "N/C", so Description shows a Calibro part unless it is cleared.
            Calibro = "N/C";
        }
        public bool Attivo { get; set; }
        public string BarCode { get; set; }

        [JsonIgnore]
        public string Codice
        {
            get
            {
                // Imported lots keep their external ImportCode after the year; the others use
                // LottoCode zero-padded to five digits, so LottoCode 42 gives the year followed by
                // ".00042". PadLeft never trims, so longer codes stay whole.
                if (IsImported)
                    return DataCreazione.Year.ToString() + "." + ImportCode;
                else
                return DataCreazione.Year.ToString() + "." + LottoCode.ToString().PadLeft(5, '0');
            }
        }
        public string Descrizione { get; set; }
        public string IdArticolo
        {
            get => _idArticolo;
            set
            {
                SetProperty(ref _idArticolo, value);
                // Also announces CodiceArticolo and DescArticolo, so views re-read them even
                // though this setter leaves their values unchanged.
                OnPropertyChanged(nameof(CodiceArticolo));
                OnPropertyChanged(nameof(DescArticolo));
            }

        }
        public string CodiceArticolo { get; set; }
        public string DescArticolo { get; set; }
        public CodiceIVA CodiceIVA
        {
            get
            {
                // When no code is set and AppManager.CodiciIVA has items, the first item becomes
                // the stored default. If the list is null or empty the getter returns null, and
                // assigning null later makes the next read pick the first item again.
                if (_codIva == null &&(AppManager.CodiciIVA?.Items.Count ?? 0)>0)
                {
                    _codIva = AppManager.CodiciIVA.Items[0];
                }
                return _codIva;
            }
            set => _codIva = value;
        }
        public DateTime DataCreazione { get; set; }
        public DateTime DataScadenza { get; set; }
        public string Varieta { get; set; }
        public string Provenienza { get; set; }
        public string Origine { get; set; }
        public string Calibro { get; set; }
        public string Categoria { get; set; }

        public decimal QuantoDisponibile
        {
            get => _quantita; set
            {
                // Dependent cost strings and Imponibile read this quantity, which is why they are
                // re-announced; no check keeps the value non-negative.
                _quantita = value;
                OnPropertyChanged(nameof(Costi2));
                OnPropertyChanged(nameof(Costi3));
                OnPropertyChanged(nameof(Imponibile));
            }
        }

        [JsonIgnore]
        public int Quanto
        {
            // Integer view of the same quantity: the cast truncates toward zero, so 10.7 reads as
            // 10, and assigning through here stores a whole number and discards any fraction
            // already held.
            get => (int)_quantita; set
            {
                _quantita = value;
                OnPropertyChanged(nameof(Costi2));
                OnPropertyChanged(nameof(Costi3));
                OnPropertyChanged(nameof(Imponibile));
            }
        }
        public int Colli { get; set; }
        [JsonIgnore]
        public decimal Precedente { get; set; }
        [JsonIgnore]
        public decimal Pesata { 
            // Gross weight is the net quantity plus one Tara per package: net 10 with Colli 3 and
            // Tara 0.5 reads 11.5, and assigning 11.5 stores 10 back. Colli and Tara must be set
            // before assigning, because the setter subtracts their current values.
            get => _quantita + Colli * Tara; 
            set {
                _quantita = value - Colli * Tara;
                OnPropertyChanged(nameof(Costi2));
                OnPropertyChanged(nameof(Costi3));
                OnPropertyChanged(nameof(Imponibile));
            }
        }
        public string IdFornitore
        {
            get => _idFornitore;
            set { SetProperty(ref _idFornitore, value); }
        }
        public string IdImballo
        {
            get => _idImballo;
            set
            {
                SetProperty(ref _idImballo, value);
                OnPropertyChanged(nameof(Tara));
            }
        }
        public string CodiceImballo { get; set; }
        public string DescrizioneImballo { get; set; }
        public decimal Tara { get; set; }
        public decimal Prezzo { get; set; }

        public decimal PrezzoConsigliato
        {
            get => _prezzoConsigliato;
            set
            {
                _prezzoConsigliato = value;
                // Ricarico is computed from this price, so it is re-announced.
                OnPropertyChanged(nameof(Ricarico));
            }
        }
        [JsonIgnore]
        public decimal PrezzoMassimo
        {
            // Bound of ten times the cost, so cost 2 gives 20; PrezzoMinimo below is half the
            // cost, so it gives 1.
            get => 10 * Costo;
        }
        [JsonIgnore]
        public decimal PrezzoMinimo
        {
            get => Costo / 2;
        }
        public decimal Costo
        {
            get => _costo; set
            {
                // Cost feeds every derived cost and markup figure, so all of them are
                // re-announced; RicaricoA/B/C are not in the list because they read the stock
                // record's own values.
                _costo = value;
                OnPropertyChanged(nameof(Costi1));
                OnPropertyChanged(nameof(Costi2));
                OnPropertyChanged(nameof(Costi3));
                OnPropertyChanged(nameof(Imponibile));
                OnPropertyChanged(nameof(Ricarico));
                OnPropertyChanged(nameof(RicaricoNA));
                OnPropertyChanged(nameof(RicaricoNB));
                OnPropertyChanged(nameof(RicaricoNC));
            }
        }
        public string Fornitore { get; set; }
        public string Note { get; set; }
        public decimal Sconto
        {
            get => _sconto; set
            {
                // Sconto is a percentage taken off the cost total in Imponibile.
                SetProperty(ref _sconto, value);
                OnPropertyChanged(nameof(Costi2));
                OnPropertyChanged(nameof(Costi3));
                OnPropertyChanged(nameof(Imponibile));
            }
        }
        [JsonIgnore]
        public decimal Imponibile => Costo * QuantoDisponibile * (1-(Sconto/100)); 
        [JsonIgnore]
        public decimal Ricarico { 
            get
            {
                // Markup of the suggested price over cost, as a percentage of cost: cost 2 and
                // suggested price 3 give 100 × 1 / 2 = 50. Zero cost returns 0 instead of dividing
                // by zero.
                if (Costo == 0)
                    return 0;
                else
                    return 100 * (PrezzoConsigliato - Costo) / Costo;
            } 
        }
        [JsonIgnore]
        public decimal IVA { get
            {
                // A missing VAT code counts as 0 percent. With 10 percent and Imponibile 18 this
                // gives 1.8, and Totale below gives 19.8. Reading CodiceIVA here can itself store
                // the default first code.
                var iva = CodiceIVA?.PercentualeIVA ?? 0;
                return iva * Imponibile / 100;
            }
        }
        [JsonIgnore]
        public decimal Totale { get => IVA + Imponibile; }
        [JsonIgnore]
        public bool IsScaduto
        {
            // Compares against the local current time, so a lot counts as expired from the exact
            // DataScadenza instant rather than at the end of that day.
            get => DataScadenza < DateTime.Now;
        }
        [JsonIgnore]
        public string CostoTesto
        {
            get
            {
                // The c format uses the current culture's currency symbol and decimals, as do the
                // other currency strings below.
                return String.Format("Costo: {0:c}", Costo);
            }
        }
        [JsonIgnore]
        public string PrezzoConsigliatoTesto
        {
            get
            {
                return String.Format("Prezzo consigliato: {0:c}", PrezzoConsigliato);
            }
        }
        [JsonIgnore]
        public string PrezzoTesto
        {
            get
            {
                return String.Format("Prezzo : {0:c}", Prezzo);
            }
        }
        public override int CompareTo(Item item)
        {
            var i = item as Lotto;
            // The operands are swapped so that sorting puts newer lots first (descending
            // DataCreazione); items that are not lots fall back to Item's ordering.
            if (i != null)
                return (i as Lotto).DataCreazione.CompareTo(DataCreazione);
            else
            return base.CompareTo(item);
        }
        public string ImportCode { get; set; }
        public bool IsImported { get; set; } = false;
        public int LottoCode
        {
            get => _lottoCode; set
            {
                _lottoCode = value;
                // Codice is built from LottoCode, so it is re-announced.
                OnPropertyChanged(nameof(Codice));
                OnPropertyChanged(nameof(BarCode));
            }
        }
        public override int NumCode
        {
            get => base.NumCode;
            set
            {
                // Raises the same notifications as LottoCode, although Codice reads LottoCode
                // rather than NumCode.
                base.NumCode = value;
                OnPropertyChanged(nameof(Codice));
                OnPropertyChanged(nameof(BarCode));
            }
        }

        [JsonIgnore]
        public override string Description
        {
            get
            {
                // Joins the non-empty parts with " - ": Origine "IT" and Calibro "2" give "
                // Origine: IT - Calibro: 2". The Origine and Provenienza parts begin with a space
                // while Calibro does not, and when every part is empty the result is an empty
                // string.
                string v = "";
                if (!String.IsNullOrEmpty(Origine)) v += " Origine: " + Origine;
                if(!String.IsNullOrEmpty(Provenienza))
                {
                    if (!String.IsNullOrEmpty(v)) v += " - ";
                    v += " Provenienza: " + Provenienza;
                }
                if (!String.IsNullOrEmpty(Calibro))
                {
                    if (!String.IsNullOrEmpty(v)) v += " - ";
                    v += "Calibro: " + Calibro;
                }
                return v;
            }
            // Assignments are ignored because the getter rebuilds the text from the fields above.
            set
            {

            }
        }
        [JsonIgnore]
        public override string Text {
            get => Codice + " " + Descrizione.Strip();
            set
            {

            }
        }
        [JsonIgnore]
        public string Titolo1
        {
            // The Titolo, Dettaglio and Costi strings are preformatted display lines; Titolo2 and
            // Titolo3 reuse Text and Description.
            get => $"{CodiceArticolo} - {DescArticolo}";
        }
        [JsonIgnore]
        public string Titolo2
        {
            get => Text;
        }
        [JsonIgnore]
        public string Titolo3
        {
            get => Description;
        }
        [JsonIgnore]
        public string Dettaglio1
        {
            get => $"Quantità: {QuantoDisponibile}";
        }
        [JsonIgnore]
        public string Dettaglio2
        {
            get => $"Imballo: {CodiceImballo} - Tara: {Tara}kg - n°: {Colli}";
        }
        [JsonIgnore]
        public string Dettaglio3
        {
            get => $"Prezzo acq:{Costo:c}";
        }
        [JsonIgnore]
        public string Costi1
        {
            get => $"Costo: {Costo:c}";
        }
        [JsonIgnore]
        public string Costi2
        {
            // Sconto is printed as a bare number, without a percent sign.
            get => $"Sconto: {Sconto} - Imponibile {Imponibile:c}";
        }
        [JsonIgnore]
        public string Costi3
        {
            // Reads CodiceIVA, so it can store the default VAT code as a side effect.
            get => $"IVA {CodiceIVA?.Descrizione ?? ""} - {IVA:c}";
        }
        public Listino.InfoListino GetStockInfoListino()
        {
            // Unlike InfoListino, this never triggers the lookup: it returns null until one of the
            // lazy getters has filled _stock.
            return _stock?.InfoListino;
        }
        [JsonIgnore]
        public Listino.InfoListino InfoListino
        {
            get
            {
                // The first read looks the stock up by BarCode and keeps the object Duplica
                // returns, so price edits made through PrezzoA/B/C land on that object. Any list
                // price still at zero takes this lot's Prezzo; for example, PrezzoA 0 with Prezzo
                // 1.5 becomes 1.5. When no stock matches, null is returned and the lookup runs
                // again on the next read.
                if (_stock == null)
                {
                    _stock = AppManager.Magazzino.GetAllBarcodeSolo(BarCode);
                    if(_stock!=null)
                    {
                        _stock = AppManager.Magazzino.Duplica(_stock);
                        if (_stock.InfoListino.PrezzoA == 0.0m)
                            _stock.InfoListino.PrezzoA = Prezzo;
                        if (_stock.InfoListino.PrezzoB == 0.0m)
                            _stock.InfoListino.PrezzoB = Prezzo;
                        if (_stock.InfoListino.PrezzoC == 0.0m)
                            _stock.InfoListino.PrezzoC = Prezzo;
                    }
                }
                return _stock?.InfoListino;
            }
        }
        [JsonIgnore]
        public decimal PrezzoA { get => InfoListino.PrezzoA; 
            set  {
                // Returning early on an unchanged value avoids redundant notifications; a real
                // change re-announces the price and RicaricoNA, which is computed from it.
                if (InfoListino.PrezzoA == value)
                    return;
                InfoListino.PrezzoA = value;
                OnPropertyChanged(nameof(PrezzoA));
                OnPropertyChanged(nameof(RicaricoNA));


            }
        }
        /// <summary>
        /// Same pattern as PrezzoA, for list B and paired with RicaricoNB.
        /// </summary>
        [JsonIgnore]
        public decimal PrezzoB { get => InfoListino.PrezzoB; 
            set {
                if (InfoListino.PrezzoB == value)
                    return;
                InfoListino.PrezzoB = value;
                OnPropertyChanged(nameof(PrezzoB));
                OnPropertyChanged(nameof(RicaricoNB));
            }
        }
        /// <summary>
        /// Same pattern as PrezzoA, for list C and paired with RicaricoNC.
        /// </summary>
        [JsonIgnore]
        public decimal PrezzoC { get => InfoListino.PrezzoC; 
            set {
                if (InfoListino.PrezzoC == value)
                    return;
                InfoListino.PrezzoC = value;
                OnPropertyChanged(nameof(PrezzoC));
                OnPropertyChanged(nameof(RicaricoNC));
            }
        }
        [JsonIgnore]
        public decimal RicaricoA {
            get {
                // Repeats the InfoListino lazy load so that a markup can be read before the price
                // list; the value is the stock record's own RicaricoA, or 0 when no stock matches.
                if (_stock == null)
                {
                    _stock = AppManager.Magazzino.GetAllBarcodeSolo(BarCode);
                    if (_stock != null)
                    {
                        _stock = AppManager.Magazzino.Duplica(_stock);
                        if (_stock.InfoListino.PrezzoA == 0.0m)
                            _stock.InfoListino.PrezzoA = Prezzo;
                        if (_stock.InfoListino.PrezzoB == 0.0m)
                            _stock.InfoListino.PrezzoB = Prezzo;
                        if (_stock.InfoListino.PrezzoC == 0.0m)
                            _stock.InfoListino.PrezzoC = Prezzo;
                    }
                }
                return _stock?.RicaricoA ?? 0.0m;
            }
        }
        [JsonIgnore]
        public decimal RicaricoB
        {
            get
            {
                // Same as RicaricoA, returning the stock record's RicaricoB.
                if (_stock == null)
                {
                    _stock = AppManager.Magazzino.GetAllBarcodeSolo(BarCode);
                    if (_stock != null)
                    {
                        _stock = AppManager.Magazzino.Duplica(_stock);
                        if (_stock.InfoListino.PrezzoA == 0.0m)
                            _stock.InfoListino.PrezzoA = Prezzo;
                        if (_stock.InfoListino.PrezzoB == 0.0m)
                            _stock.InfoListino.PrezzoB = Prezzo;
                        if (_stock.InfoListino.PrezzoC == 0.0m)
                            _stock.InfoListino.PrezzoC = Prezzo;
                    }
                }
                return _stock?.RicaricoB ?? 0.0m;
            }
        }
        [JsonIgnore]
        public decimal RicaricoC
        {
            get
            {
                // Same as RicaricoA, returning the stock record's RicaricoC.
                if (_stock == null)
                {
                    _stock = AppManager.Magazzino.GetAllBarcodeSolo(BarCode);
                    if (_stock != null)
                    {
                        _stock = AppManager.Magazzino.Duplica(_stock);
                        if (_stock.InfoListino.PrezzoA == 0.0m)
                            _stock.InfoListino.PrezzoA = Prezzo;
                        if (_stock.InfoListino.PrezzoB == 0.0m)
                            _stock.InfoListino.PrezzoB = Prezzo;
                        if (_stock.InfoListino.PrezzoC == 0.0m)
                            _stock.InfoListino.PrezzoC = Prezzo;
                    }
                }
                return _stock?.RicaricoC ?? 0.0m;
            }
        }
        [JsonIgnore]
        public decimal RicaricoNA
        {
            get
            {
                if (_stock == null)
                {
                    _stock = AppManager.Magazzino.GetAllBarcodeSolo(BarCode);
                    if (_stock != null)
                    {
                        _stock = AppManager.Magazzino.Duplica(_stock);
                        if (_stock.InfoListino.PrezzoA == 0.0m)
                            _stock.InfoListino.PrezzoA = Prezzo;
                        if (_stock.InfoListino.PrezzoB == 0.0m)
                            _stock.InfoListino.PrezzoB = Prezzo;
                        if (_stock.InfoListino.PrezzoC == 0.0m)
                            _stock.InfoListino.PrezzoC = Prezzo;
                    }
                }
                // Unlike RicaricoA, this recomputes the markup of list price A over this lot's
                // cost: cost 2 and PrezzoA 2.5 give 100 × 0.5 / 2 = 25. Zero or negative cost, or
                // no stock, returns 0; the cost check runs after the lookup, so the lookup still
                // happens.
                if (_costo <= 0)
                    return 0.0m;
                else if (_stock == null)
                    return 0.0m;
                else
                return 100*(_stock.InfoListino.PrezzoA - _costo) / _costo;
            }
        }
        [JsonIgnore]
        public decimal RicaricoNB {
            get
            {
                if (_stock == null)
                {
                    _stock = AppManager.Magazzino.GetAllBarcodeSolo(BarCode);
                    if (_stock != null)
                    {
                        _stock = AppManager.Magazzino.Duplica(_stock);
                        if (_stock.InfoListino.PrezzoA == 0.0m)
                            _stock.InfoListino.PrezzoA = Prezzo;
                        if (_stock.InfoListino.PrezzoB == 0.0m)
                            _stock.InfoListino.PrezzoB = Prezzo;
                        if (_stock.InfoListino.PrezzoC == 0.0m)
                            _stock.InfoListino.PrezzoC = Prezzo;
                    }
                }
                // Same formula as RicaricoNA, using PrezzoB.
                if (_costo <= 0)
                    return 0.0m;
                else if (_stock == null)
                    return 0.0m;
                else
                    return 100 * (_stock.InfoListino.PrezzoB - _costo) / _costo;
            }
        }
        [JsonIgnore]
        public decimal RicaricoNC
        {
            get
            {
                if (_stock == null)
                {
                    _stock = AppManager.Magazzino.GetAllBarcodeSolo(BarCode);
                    if (_stock != null)
                    {
                        _stock = AppManager.Magazzino.Duplica(_stock);
                        if (_stock.InfoListino.PrezzoA == 0.0m)
                            _stock.InfoListino.PrezzoA = Prezzo;
                        if (_stock.InfoListino.PrezzoB == 0.0m)
                            _stock.InfoListino.PrezzoB = Prezzo;
                        if (_stock.InfoListino.PrezzoC == 0.0m)
                            _stock.InfoListino.PrezzoC = Prezzo;
                    }
                }
                // Same formula as RicaricoNA, using PrezzoC.
                if (_costo <= 0)
                    return 0.0m;
                else if (_stock == null)
                    return 0.0m;
                else
                    return 100 * (_stock.InfoListino.PrezzoC - _costo) / _costo;
            }
        }
    }
}
