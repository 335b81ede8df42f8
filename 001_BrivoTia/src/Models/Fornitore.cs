/*
 * Stores a supplier's registry data (name or personal name, address, tax identifiers, contacts and
 * notes) plus display strings built from them. The IsPersonaFisica flag switches Text and
 * TipologiaDitta between surname-and-name and company name. Tipologia is a serialized alias of
 * TipologiaNew, which also indexes the static Tipologie table for its label. Attivo is an inverse
 * view of the serialized Disabilitato flag.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace BrivoTia.Models
{
    public class Fornitore : Item
    {
        public Fornitore():base()
        {
            
            Contatti = new ObservableCollection<Contatto>();
        }
        public string Codice { get; set; }
        [JsonIgnore] public string CodiceCliente { get => Codice; }
        public string Nome { get; set; }
        public string NomePersonaFisica { get; set; }
        public string CognomePersonaFisica { get; set; }
        public string Sesso { get; set; }
        public bool IsPersonaFisica { get; set; }
        public string NomeReferente { get; set; }
        public string Slogan { get; set; }
        public string Indirizzo { get; set; }
        public string CodiceComune { get; set; }
        public string Citta { get; set; }
        public string CAP { get; set; }
        public string Provincia { get; set; }
        public string Paese { get; set; }
        public string PartitaIVA { get; set; }
        public string CodiceFiscale { get; set; }
        public ObservableCollection<Contatto> Contatti { get; set; }
        /// <summary>
        /// The first contact counts as the main one. The property is null when the list is empty,
        /// and Dettaglio2 covers that case with fallbacks.
        /// </summary>
        [JsonIgnore] public Contatto ContattoPrincipale { get { if (Contatti.Count > 0) return Contatti[0]; else return null; } }
        public string Nota { get; set; }
        public string IBANS { get; set; }
        public string SDI { get; set; }
        
    public string Email { get; set; }
        public string Pec { get; set; }
        public string Web { get; set; }
        public string Telefono { get; set; }
        public string Fax { get; set; }
        [JsonIgnore] public virtual string Tipo { get => @"Fornitore"; }
        public RegimeFiscale RegimeFiscale { get; set; }
        /// <summary>
        /// For a natural person the text is surname, space, name, and assignments are ignored.
        /// Otherwise it reads and writes Nome.
        /// </summary>
        [JsonIgnore] public override string Text { get {if (IsPersonaFisica) return CognomePersonaFisica+" "+NomePersonaFisica; else return Nome; }
            set { if (!IsPersonaFisica) Nome = value; }
        }


        [JsonIgnore] public override string Description { get => $"codice: {CodiceCliente} - P.IVA: {PartitaIVA}";
            set { }
        }

        [JsonIgnore]
        public string Dettaglio1
        {
            get
            {
                return Nome;
            }
        }
        [JsonIgnore]
        public string Dettaglio2
        {
            get
            {
                // Lines are separated by \r. With no main contact, phone and fax show " - " and
                // email shows nothing.
                return $"{Indirizzo} {Citta} {CAP} ({Provincia})\rTel. {  ContattoPrincipale?.Telefono ?? " - "} Fax {  ContattoPrincipale?.Fax ?? " - "}\remail: {  ContattoPrincipale?.Email??""}\r{Nota}";
            }
        }
        public string Tag { get; set; }
        /// <summary>
        /// Reads return TipologiaNew and writes are discarded. JSON that carries only Tipologia
        /// therefore leaves TipologiaNew unchanged, while output writes the same value under both
        /// names.
        /// </summary>
        public int Tipologia { get => TipologiaNew; set {; } }
        public int TipologiaNew { get; set; }
        [JsonIgnore] public string TipologiaDitta { get { if (IsPersonaFisica) return "Persona fisica"; else return "Persona giuridica"; } }
        /// <summary>
        /// Indexes Tipologie directly, so TipologiaNew must lie between 0 and 18; any other value
        /// throws IndexOutOfRangeException.
        /// </summary>
        [JsonIgnore] public string TipologiaString { get => Tipologie[TipologiaNew]; }
        [JsonIgnore]
        public  static string[] Tipologie
        {
            // Builds a new array of 19 labels on every read, so a caller changing its copy does
            // not affect later reads.
            get
            {
                var ss = new string[] { "MERCE"
,"ALTRI ONERI DI GEST. DEDUC."
,"ALTRI ONERI P/AUTOMEZZI"
,"CANCELLERIA"
,"CANONE LEASING BENI IMMOBILI DEDUCIBILI "
,"CANONE LEASING BENI MOBILI DEDUCIBILI "
,"CARBURANTI E LUBRIFICANTI"
,"ENERGIA ELETTRICA"
,"FORMALITA' AMMINISTRATIVE"
,"MANUT.E RIPARAZ.BENI PROPRI 5%"
,"ONERI BANCARI"
,"PASTI E SOGGIORNI"
,"PROVVIGIONI A INTERMEDIARI"
,"SPESE CELLULARI"
,"SPESE CONDOMINIALI"
,"SPESE TELEFONICHE"
,"TENUTA PAGHE,CONT.DICH.DA IMPRES"
,"TRASPORTI SU ACQUISTI"
,"TRASPORTI SU VENDITE"
                  
                        };
                return ss;
            }
        }
        [JsonIgnore]
        public static string[] Conti
        {
            // Also builds a fresh array on each read, with the same 19-entry count as Tipologie.
            get
            {
                var ss=new string[]{ "6625005"
    , "8410190"
    , "6805095"
    , "6630025"
    , "7010020"
    , "7010005"
    , "6630035"
    , "6805025"
    , "6805375"
    , "6805055"
    , "6805370"
    , "6805345"
    , "6805280"
    , "6805325"
    , "6805050"
    , "6805320"
    , "6805385"
    , "6805005"
    ,"6805006"};
                return ss;
            }
        }
        public bool Disabilitato { get; set; }
        /// <summary>
        /// Only Disabilitato is serialized; this inverse view writes through to it.
        /// </summary>
        [JsonIgnore] public bool Attivo { get => !Disabilitato; set => Disabilitato = !value; }
        [JsonIgnore] public bool DaImportare { get; set; }
    }
}
