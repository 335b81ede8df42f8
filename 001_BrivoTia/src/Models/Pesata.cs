using System;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace BrivoTia.Models
{
    /// <summary>
    /// Una registrazione di pesatura, nella classe sono riportati gli estremi di ciò che è stato pesato
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class Pesata : Item
    {
        string _idCliente;
        decimal _tara;
        string _idImballo;
        /// <summary>
        /// Costruttore generale, inizializza la lista dei lotti pesati.
        /// </summary>
        public Pesata()
        {
            Lotti = new ObservableCollection<LottoOrdinato>();
        }
        /// <summary>
        /// Id del cliente
        /// </summary>
        public string IdCliente
        {
            get => _idCliente;
            set { SetProperty(ref _idCliente, value); }
        }
        /// <summary>
        /// La causale di pesatura
        /// </summary>
        public CausalePesata Causale { get; set; }
        /// <summary>
        /// La data di riferimento: se la pesata è associata a un documento è la data della pesata
        /// </summary>
        [JsonIgnore]
        public override DateTime? DataRiferimento
        {
            get
            {
                // Once the weighing is linked to a document, its own Data becomes the reference
                // date.
                if (String.IsNullOrEmpty(IdDocumento))
                    return base.DataRiferimento;
                else
                    return Data;
            }
        }
        /// <summary>
        /// Il peso lordo ossia la somma dei netti e delle tare dei colli dei lotti, più la tara
        /// </summary>
        [JsonIgnore]
        public decimal PesoLordo { 
            get
            {
                // Each row adds its net plus its lot's crate tare, and the pallet Tara is added
                // once. For example, nets 20 and 30 with 0.5 kg tare over 10 and 4 crates, plus a
                // Tara of 15, give 72. Rows without a lot add no crate tare.
                return Lotti.Sum(o => o.Netto + (o.Lotto?.Tara ?? 0.0m) * o.NumeroColli) + _tara;

            }
            // The value is ignored; assigning it only refreshes the total.
            set {

                OnPropertyChanged(nameof(PesoLordo));
            } 
        }
        /// <summary>
        /// La tara delle pedane imballi, etc...
        /// </summary>
        public decimal Tara { get => _tara; set { SetProperty(ref _tara , value); } }
        /// <summary>
        /// L'id dell'imballo, accessorio di tara
        /// </summary>
        public string IdImballo { get => _idImballo; set { SetProperty(ref _idImballo, value); } }
        /// <summary>
        /// Data in cui viene registrato il documento relativo al peso che può anche non coincidere con la data della pesatura
        /// </summary>
        public DateTime? DataDocumento { get; set; }
        /// <summary>
        /// Il numero del documento, il suo significato dipende dal tipo di documento
        /// </summary>
        public string NumeroDocumento { get; set; }
        /// <summary>
        /// La data della pesatura che assegna una data alla pesatura che non coincide né con la creazione del record né con la data contabile del documento di vendita.
        /// Per esempio se viene compilata una bolla per vendita all'ingrosso, non diventa fiscale perchè per quello serve una fattura, ma assumerà la data della registrazione della bolla
        /// </summary>
        public DateTime Data { get; set; }
        public TimeSpan Ora { get; set; }
        public decimal PesoNetto
        {
            get {
                return 0;
            }
        }
        /// <summary>
        /// Nome associato alla pesata
        /// </summary>
        public string NomePrivato { get; set; }
        /// <summary>
        /// Il codice della pesata è l'identificativo leggibile velocemente che contiene anche la data per evitare collisioni di codice su più anni.
        /// </summary>
        public string Codice { get => Data.Year.ToString() + "." + NumCode.ToString().PadLeft(5, '0'); }
        /// <summary>
        /// L'id del documento cui è associata la pesata, se è una pesata non fiscale è nullo
        /// </summary>
        public string IdDocumento { get; set; }
        /// <summary>
        /// Il tipo del documento cui è associata la pesata, se è una pesata non fiscale è nullo e non deve essere confuso col tipo di causaleEvento
        /// </summary>
        public CausaleDocumentoUscita TipoDocumento { get; set; }
        /// <summary>
        /// Quali e quanti lotti sono stati pesati
        /// </summary>

        public ObservableCollection<LottoOrdinato> Lotti { get; set; }
        public override int CompareTo(Item item)
        {
            var pesata = item as Pesata;
            if (pesata != null)
            {

                // The order is reversed, so newer weighings sort first.
                var result = (pesata).Data.CompareTo(Data);
        return result;
            }
            return base.CompareTo(item);
        }

        [JsonIgnore]
        public override string Text { get => _idCliente; set => IdCliente = value; }
        [JsonIgnore]
        public string ClienteName { get => AppManager.Clienti.GetItem(IdCliente)?.Nome; }
        [JsonIgnore]
        public DateTime DataOra
        {
            get {
                var d = Data;
                // Ora is added to the whole of Data, so any time already in Data adds to it.
                return d.AddTicks(Ora.Ticks);
            }
        }
        [JsonIgnore]
        public string ControlloLotti
        {
            get
            {
                return $"righe: {Lotti.Count} colli: {Lotti.Sum(o => o.NumeroColli)}";
            }
            // The value is ignored; assigning it only refreshes the row and crate summary.
            set
            {
                OnPropertyChanged(nameof(ControlloLotti));
            }
        }
        [JsonIgnore]
        public override string Description
        {
            get {
                var stato = "NON registrato";
                // Here only null means not registered, whereas DataRiferimento also treats an
                // empty IdDocumento as absent.
                if (IdDocumento != null)
                {
                    stato = $"{TipoDocumento.ToString()} numero {NumeroDocumento} del {DataDocumento:d}";
                }
                return $"Data: {Data:d} - {stato}";
            }
            set
            {

            }
        }
    }
}
