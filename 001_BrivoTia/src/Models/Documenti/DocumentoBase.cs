/*
 * Models a document that is serialized to JSON and whose taxable amount, VAT and total are
 * recomputed on every read from its lots (Lotti) and services (Servizi). The percentage Sconto
 * applies only to lots, and Rivalsa is added on top. When Sostituto is set, its figures replace
 * the computed ones. The setters of the computed properties only raise change notifications.
 * AllineaConArrivi and AllineaConResi rebuild Lotti from copies of the lots held by the Arrivi,
 * and CompareTo sorts documents newest first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace BrivoTia.Models.Documenti
{
    /// <summary>
    /// With OptOut every public member is written to JSON unless it is marked JsonIgnore, which is
    /// why the derived totals below carry that attribute.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class DocumentoBase : Item
    {
        private Fornitore _fornitore;
        private DateTime _datacreazione;
        private decimal _ritenuta;
        private decimal _rivalsa;
        private decimal _costiacc;
        private decimal _sconto;
        private ObservableCollection<Servizio> _servizi = new ObservableCollection<Servizio>();
        /// <summary>
        /// Protected, so subclasses can fill or replace the arrivals that AllineaConArrivi and
        /// AllineaConResi read.
        /// </summary>
        protected ObservableCollection<Arrivo> _arrivi = new ObservableCollection<Arrivo>();
        private ObservableCollection<Lotto> _lotti = new ObservableCollection<Lotto>();

        /// <summary>
        /// A deserialized document whose JSON carries Nuovo gets that value, because the serializer
        /// sets properties after this constructor runs.
        /// </summary>
        public DocumentoBase()
        {
            Riferiti = new List<string>();
            Nuovo = true;
        }

        [JsonIgnore]
        public DocumentoBase Self => this;
        public DocSostituto Sostituto { get; set; }

        public bool Nuovo { get; set; }

        public bool IsServizio { get; set; }

        public ObservableCollection<Servizio> Servizi
        {
            get => _servizi;
            set => _servizi = value;
        }

        [JsonIgnore]
        public bool Selected { get; set; }

        public List<string> Riferiti { get; set; }
        public Fornitore Fornitore
        {
            get
            {
                return this._fornitore;
            }
            set
            {
                SetProperty(ref _fornitore, value);
            }
        }
        public string Note { get; set; }
        public int Numero { get; set; }
        public string SuffissoNumero { get; set; }
        [JsonIgnore]
        public string NumeroBis
        {
            get
            {
                // With Numero 12 and suffix A this gives "12 A". A null suffix leaves a trailing
                // space.
                return string.Format("{0} {1}", Numero, SuffissoNumero);
            }
        }

        [JsonIgnore]
        public string NumeroDocumento
        {
            get
            {
                // With Numero 12 and suffix A this gives 12A/ followed by the year of Data, with
                // no space before the slash.
                return string.Format("{0}{1}/{2}", Numero, SuffissoNumero, Data.Year);
            }
        }
        public DateTime Data { get; set; }
        public DateTime DataCreazione
        {
            get
            {
                // A stored value with a year below 2018 is treated as unset, which includes
                // default(DateTime), so the document date is reported instead.
                if (this._datacreazione.Year < 2018) return this.Data;
                return this._datacreazione;
            }
            set
            {
                this._datacreazione = value;
            }
        }
        public bool IsImportata { get; set; }
        public decimal Ritenuta
        {
            get
            {
                // While a Sostituto is present, this getter ignores the stored value that the
                // setter still writes.
                if (Sostituto != null)
                    return Sostituto.Ritenuta;
                return _ritenuta;
            }
            set
            {
                this._ritenuta = value;
                // Only Totale is notified, because GetTotale subtracts this amount.
                OnPropertyChanged("Totale");
            }
        }

        public decimal Rivalsa
        {
            get
            {
                return this._rivalsa;
            }
            set
            {
                _rivalsa = value;
                OnPropertyChanged("Totale");
            }
        }

        public List<Prodotto> ProdottiOrdinati { get; set; }


        /// <summary>
        /// Works in three cases. The Sostituto figure comes first, then services plus Rivalsa, then
        /// the mixed case: with lots 200 and Sconto 10 the lots give 180, services add 50 and
        /// rivalsa 5, for 235.
        /// </summary>
        protected virtual decimal GetImponibile()
        {
            if (Sostituto != null)
                return Sostituto.Imponibile;
            else if (IsServizio)
                return Servizi.Sum(o => o.Imponibile) + Rivalsa;
            else
            {
                // Sconto is a percentage, so 10 gives the factor 0.9.
                decimal _imp = Lotti.Sum(o => o.Imponibile) * (1 - this.Sconto / 100);
                decimal _imp2 = Servizi.Sum(o => o.Imponibile);
                return _imp + _imp2 + Rivalsa;
            }
        }

        /// <summary>
        /// The order of checks matters. The Sostituto figure wins, then a supplier with
        /// RegimeFiscale above zero forces zero VAT (service documents included), and only after
        /// that is VAT summed from the lines.
        /// </summary>
        protected virtual decimal GetIVA()
        {
            if (Sostituto != null)
                return Sostituto.IVA;
            else if (this.Fornitore != null && this.Fornitore.RegimeFiscale > 0)
                return 0;
            else if (IsServizio)
                return Servizi.Sum(o => o.IVA);
            // Lot VAT is discounted by the same factor as the lot taxable amount, so 44 with
            // Sconto 10 becomes 39.6.
            decimal __iva = Lotti.Sum(o => o.IVA) * (1 - this.Sconto / 100);
            decimal __iva2 = Servizi.Sum(o => o.IVA);
            decimal _tot = __iva + __iva2;
            // The rate is taken on the taxable amount without rivalsa, which GetImponibile adds.
            decimal _imp = GetImponibile() - Rivalsa;
            // Skipping the case where _imp is zero avoids dividing by zero when there is nothing
            // taxable.
            if (Rivalsa > 0 && _imp > 0)
            {
                // Rivalsa is charged VAT at the document's average rate. For example, VAT of 22 on
                // a taxable 100 with rivalsa 10 adds 2.2.
                decimal _piva = ((_tot / _imp) * Rivalsa);
                return _tot + _piva;
            }
            return _tot;
        }

        /// <summary>
        /// The Sostituto total is reported net of its withholding. Otherwise, for example, taxable
        /// 235 + VAT 40 + costs 10 - withholding 20 + stamp 0 gives 265.
        /// </summary>
        protected virtual decimal GetTotale()
        {
            if (Sostituto != null)
                return Sostituto.Totale - Sostituto.Ritenuta;
            else if (IsServizio)
                return Imponibile + IVA + CostiAccessori - Ritenuta + Bollo;

            return GetImponibile() + GetIVA() + CostiAccessori - Ritenuta + Bollo;
        }

        [JsonIgnore]
        public virtual decimal Bollo
        {
            get
            {
                return 0M;
            }
        }

        public virtual decimal CostiAccessori
        {
            get
            {
                if (Sostituto != null)
                    return Sostituto.CostiAccessori;
                return this._costiacc;
            }
            set
            {
                // Totale is raised as well, because GetTotale adds this amount.
                SetProperty(ref _costiacc, value);
                OnPropertyChanged("Totale");
            }
        }

        /// <summary>
        /// Recomputed on every read through the overridable GetImponibile. The setter discards its
        /// value and only lets the UI refresh.
        /// </summary>
        [JsonIgnore]
        public decimal Imponibile
        {
            get
            {
                return GetImponibile();
            }
            set
            {
                OnPropertyChanged("Imponibile");
            }
        }

        /// <summary>
        /// Clears Lotti first so that repeated calls do not pile up copies, then adds a copy from
        /// AppManager.Lotti.Duplica of every lot of every arrival, in arrival order. The same
        /// collection object is kept, so bound views see the change.
        /// </summary>
        public void AllineaConArrivi()
        {
            this._lotti.Clear();
            foreach (Arrivo arr in this._arrivi)
            {
                foreach (Lotto lot in arr.Lotti)
                {
                    this._lotti.Add(AppManager.Lotti.Duplica(lot));
                }
            }
        }

        /// <summary>
        /// Same as AllineaConArrivi, but copies each arrival's returned lots (LottiResi) instead.
        /// </summary>
        public void AllineaConResi()
        {
            this._lotti.Clear();
            foreach (Arrivo arr in this._arrivi)
            {
                foreach (Lotto lot in arr.LottiResi)
                {
                    this._lotti.Add(AppManager.Lotti.Duplica(lot));
                }
            }
        }

        public ObservableCollection<Arrivo> Arrivi
        {
            get
            {
                return this._arrivi;
            }
            set
            {
                // The collection is replaced without a change notification.
                this._arrivi = value;
            }
        }
        public ObservableCollection<Lotto> Lotti
        {
            get
            {
                return this._lotti;
            }
            set
            {
                this._lotti = value;
            }
        }

        [JsonIgnore]
        public decimal IVA
        {
            get
            {
                return GetIVA();
            }
            set
            {
                OnPropertyChanged("IVA");
            }
        }

        [JsonIgnore]
        public decimal Totale
        {
            get
            {
                return GetTotale();
            }
            set
            {
                OnPropertyChanged("Totale");
            }
        }

        public Boolean Saldo { get; set; }
        public decimal Acconto { get; set; }

        /// <summary>
        /// All three totals are notified, because each of them scales lot amounts by this
        /// percentage.
        /// </summary>
        public decimal Sconto
        {
            get
            {
                return this._sconto;
            }
            set
            {
                SetProperty(ref _sconto, value);
                OnPropertyChanged("Imponibile");
                OnPropertyChanged("IVA");
                OnPropertyChanged("Totale");
            }
        }

        /// <summary>
        /// Compares the other item to this one, so the order is descending by Data, then by Numero.
        /// Of two documents on the same day, number 7 sorts before number 3. The item must be a
        /// DocumentoBase.
        /// </summary>
        public override int CompareTo(Item item)
        {
            DocumentoBase o1 = item as DocumentoBase;
            int result = o1.Data.CompareTo(this.Data);
            if (result == 0)
                return o1.Numero.CompareTo(this.Numero);
            return result;
        }

        /// <summary>
        /// Getter-only with no initializer, so it is null unless a subclass overrides it.
        /// </summary>
        [JsonIgnore]
        public virtual string RiferimentoString { get; }
    }
}
