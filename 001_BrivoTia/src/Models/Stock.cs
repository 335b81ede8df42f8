/*
 * Tracks one lot in stock: the withdrawals (Scarichi) made against its available quantity, an
 * alert for under-weight withdrawals, display strings, and price-list data kept in an InfoListino.
 * The lot is looked up lazily in AppManager.Lotti by IdLotto and mirrored into LottoBackup. Lotto
 * itself is JsonIgnore while LottoBackup is serialized, so a loaded Stock falls back to the saved
 * copy when the lookup fails. Each price defaults to the lot price on first read. Edits to
 * Messaggio are debounced: each change restarts a one-second timer, and the Messaggio notification
 * fires from the timer thread once edits stop.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using Newtonsoft.Json;

namespace BrivoTia.Models
{

    [JsonObject(MemberSerialization.OptOut)]
    public class Stock : Item
    {
        private string _idlotto;
        private DateTime _lastcontrol;
        private Lotto _lotto;
        /// <summary>
        /// Null when no Messaggio notification is pending.
        /// </summary>
        private Timer _th = null;
        // Guards _th, which the UI thread and the timer's pool thread both change.
        private readonly object _thlock = new object();
        /// <summary>
        /// Null means the code has not been computed yet. An empty string means it was computed and
        /// no variant was found.
        /// </summary>
        private string _codiceVariante = null;
        /// <summary>
        /// A Stock made this way has no lot until IdLotto is set and Lotto is read.
        /// </summary>
        public Stock()
        {
            Scarichi = new ObservableCollection<Scarico>();
            InfoListino = new Listino.InfoListino();
        }
        /// <summary>
        /// The lot must be non-null, because the Lotto setter reads its Id and CodiceArticolo.
        /// </summary>
        public Stock(Lotto lotto)
        {
            this.Lotto = lotto;
            Scarichi = new ObservableCollection<Scarico>();
            InfoListino = new Listino.InfoListino();
        }

        public Boolean IsEsaurito { get; set; }

        public bool SwitchEsaurito { get; set; }

        public string IdLotto
        {
            get => _idlotto;
            set
            {
                _idlotto = value;
            }
        }

        public string CodiceArticolo { get; set; }

        /// <summary>
        /// Never earlier than the lot's creation date. The getter moves an older value up through
        /// the setter, which also raises the alert notifications. It needs a resolved Lotto.
        /// </summary>
        public DateTime LastControl
        {
            get
            {
                if (this._lastcontrol < this.Lotto.DataCreazione)
                    this.LastControl = this.Lotto.DataCreazione;
                return this._lastcontrol;
            }

            set
            {
                this._lastcontrol = value;
                OnPropertyChanged("AlertUtilizzo");
                OnPropertyChanged("AlertMedia");
                OnPropertyChanged("AlertAttivo");
            }
        }

        [JsonIgnore]
        public string Variante
        {
            get
            {
                return LottoBackup?.Varieta;
            }
        }

        #region Parametri di Alerting

        [JsonIgnore]
        public Boolean AlertMedia
        {
            get
            {
                if (this.IsEsaurito) return false;
                decimal mediaGiacenza = 0;
                // A lot with no pieces returns false, which also avoids dividing by zero.
                if (this.Lotto.Colli > 0)
                    mediaGiacenza = this.Lotto.QuantoDisponibile / this.Lotto.Colli;
                else
                    return false;
                if (mediaGiacenza > 0)
                {
                    foreach (Scarico scarico in this.Scarichi.Where(o => o.Data > this.LastControl))
                    {
                        // Withdrawals of zero pieces are skipped so that the per-piece division
                        // cannot fail.
                        if (scarico.Pezzi > 0)
                        {
                            decimal myPeso = scarico.PesoNetto / scarico.Pezzi;
                            if ((myPeso - mediaGiacenza) / mediaGiacenza < -.1M)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }
        #endregion

        public Lotto LottoBackup { get; set; }

        [JsonIgnore]
        public Lotto Lotto
        {
            get
            {
                if (this._lotto != null) return this._lotto;
                else
                {
                    this._lotto = AppManager.Lotti.GetLotto(this._idlotto);
                    if (this._lotto == null)
                    {
                        this._lotto = LottoBackup;
                        return LottoBackup;
                    }
                    else
                    {
                        LottoBackup = this._lotto;
                        return this._lotto;
                    }
                }
            }
            set
            {
                // Keeps the cache, the backup, IdLotto and CodiceArticolo in step with the new
                // lot, and refreshes the residual figures that depend on it.
                this._lotto = value;
                LottoBackup = this._lotto;
                this._idlotto = this._lotto.Id;
                CodiceArticolo = value.CodiceArticolo;

                OnPropertyChanged("PezziResidui");
                OnPropertyChanged("PesoResiduo");
            }
        }

        public ObservableCollection<Scarico> Scarichi { get; set; }
        [JsonIgnore]
        public decimal Ricavo
        {
            get
            {
                // Counts sale withdrawals only: 2 at a price of 3.5 plus 4 at 1 gives 11.
                return Scarichi.Where(o => o.Causale == CausalePesata.Vendita).Sum(o => o.PesoNetto * o.Prezzo);
            }
        }

        [JsonIgnore]
        public int ResiduoEcom
        {
            get
            {
                // Takes the smaller of PezziResidui and the lot's Colli, with the fraction
                // dropped, so 7.8 residual pieces against 10 colli gives 7.
                if (this.PezziResidui < (this.Lotto?.Colli ?? 0))
                    return (int)PezziResidui;
                else
                    return (this.Lotto?.Colli ?? 0);
            }
        }

        [JsonIgnore]
        public decimal PezziResidui
        {
            get
            {
                // PesoResiduo capped at the lot's Colli: 25 residual against 20 colli gives 20.
                if (this.Lotto == null) return 0;
                else if (PesoResiduo > Lotto.Colli) return Lotto.Colli;
                return PesoResiduo;
            }
            set
            {
                OnPropertyChanged("PezziResidui");
            }
        }

        [JsonIgnore]
        public decimal PesoResiduo
        {
            get
            {
                if (this.Lotto == null) return 0;
                // Subtracts the Pezzi of every withdrawal, whatever its cause, from the lot's
                // available quantity: 30 available minus withdrawals of 4 and 6 leaves 20.
                return this.Lotto.QuantoDisponibile - this.Scarichi.Sum(o => o.Pezzi);
            }
            set
            {
                OnPropertyChanged("PesoResiduo");
            }
        }

        [JsonIgnore]
        public string Dettaglio1
        {
            get
            {
                if (this.Lotto == null) return "";
                return string.Format("{0} - {1} ({2})", Lotto.Codice,
                    Lotto.Descrizione.Strip(), Lotto.CodiceArticolo);
            }
        }

        [JsonIgnore]
        public string Titolo2
        {
            get
            {
                if (this.Lotto == null) return "";
                return string.Format("Costo: {0:c} - Prezzo: {1:c}", Lotto.Costo, Lotto.Prezzo);
            }
        }
        [JsonIgnore]
        public string Dettaglio2
        {
            get
            {
                return string.Format("Disponibili: {0}", PezziResidui);
            }
        }

        [JsonIgnore]
        public string Titolo1
        {
            get
            {
                return string.Format("{0}", Lotto.DescArticolo);
            }
        }

        [JsonIgnore]
        public string Costi1
        {
            get
            {
                if (this.Lotto == null) return "";
                return string.Format("Ricavo: {0:c}", this.Ricavo);
            }
        }
        [JsonIgnore]
        public string Costi2
        {
            get
            {
                if (this.Lotto == null) return "";
                return string.Format("Costo: {0:c}", this.Lotto.Imponibile);
            }
        }

        [JsonIgnore]
        public override string Text
        {
            get
            {
                // Comes from the saved lot copy, so it needs no lookup. Writes are ignored.
                return LottoBackup?.Text;
            }

            set
            {
            }
        }

        /// <summary>
        /// Returns 0 when either side lacks a saved lot. Otherwise it defers to the lots' own
        /// ordering. It uses LottoBackup, so sorting never triggers a lookup.
        /// </summary>
        public override int CompareTo(Item item)
        {
            Stock i = item as Stock;
            if (i == null || this.LottoBackup == null || i.LottoBackup == null) return 0;
            else return this.LottoBackup.CompareTo(i.LottoBackup);
        }


        #region Dati Listino
        [JsonIgnore]
        public Boolean Selected { get; set; }
        public int Rilevato { get; set; }

        public Listino.InfoListino InfoListino { get; set; }

        [JsonIgnore]
        public string VarietaCalibro { get => $"{Lotto?.Varieta} - {Lotto?.Calibro}"; }

        [JsonIgnore]
        public string CostoLotto
        {
            get
            {
                if (this.Lotto == null) return "";
                return $"{Lotto.Costo.ToString("c")}";
            }

        }

        [JsonIgnore]
        public string PrezzoLotto
        {
            get
            {
                if (this.Lotto == null) return "";
                // The c3 format shows the price with three decimals.
                return $"Prezzo: { Lotto.Prezzo.ToString("c3")}";
            }
        }

        [JsonIgnore]
        public string DataFornitore
        {
            get
            {
                if (this.Lotto == null)
                    return "";
                else
                {
                    // The supplier is looked up on every read. If none matches, only the date is
                    // shown.
                    Fornitore myForn = AppManager.Fornitori.Items.FirstOrDefault(o => o.Id == this.Lotto.IdFornitore);
                    return $"{this.Lotto.DataCreazione:d} {myForn?.Text ?? ""}";
                }
            }

        }

        [JsonIgnore]
        public decimal PrezzoA
        {
            get
            {
                // Zero means unset, so the first read copies the lot price into InfoListino
                // without notifying. A price deliberately set to 0 is replaced the next time it is
                // read.
                if (InfoListino.PrezzoA == 0)
                    InfoListino.PrezzoA = Lotto.Prezzo;

                return InfoListino.PrezzoA;
            }
            set
            {
                // Returning early on equal values avoids repeated notifications. RicaricoA is
                // raised too because it is derived from this price.
                if (InfoListino.PrezzoA == value) return;
                this.InfoListino.PrezzoA = value;
                OnPropertyChanged("PrezzoA");
                OnPropertyChanged("RicaricoA");
            }
        }
        [JsonIgnore]
        public decimal RicaricoA
        {
            get
            {
                if (this.Lotto == null || this.Lotto.Costo == 0) return 0;
                // Gives the markup as a percentage of cost: a price of 15 on a cost of 10 gives
                // 50. It reads InfoListino directly, so before PrezzoA is first read an unset
                // price gives -100.
                return 100 * (this.InfoListino.PrezzoA - this.Lotto.Costo) / this.Lotto.Costo;
            }
            set
            {
                OnPropertyChanged("RicaricoA");
            }
        }

        [JsonIgnore]
        public decimal PrezzoB
        {
            get
            {
                // Follows the same unset-means-lot-price rule as PrezzoA.
                if (InfoListino.PrezzoB == 0)
                    InfoListino.PrezzoB = Lotto.Prezzo;
                return this.InfoListino.PrezzoB;
            }
            set
            {
                if (this.InfoListino.PrezzoB == value) return;
                this.InfoListino.PrezzoB = value;
                OnPropertyChanged("PrezzoB");
                OnPropertyChanged("RicaricoB");
            }
        }
        [JsonIgnore]
        public decimal RicaricoB
        {
            get
            {
                // Same formula as RicaricoA, applied to price B.
                if (this.Lotto == null || this.Lotto.Costo == 0) return 0;
                return 100 * (this.InfoListino.PrezzoB - this.Lotto.Costo) / this.Lotto.Costo;
            }
            set
            {
                OnPropertyChanged("RicaricoB");
            }
        }
        [JsonIgnore]
        public decimal PrezzoC
        {
            get
            {
                // Follows the same unset-means-lot-price rule as PrezzoA.
                if (InfoListino.PrezzoC == 0)
                    InfoListino.PrezzoC = Lotto.Prezzo;
                return this.InfoListino.PrezzoC;
            }
            set
            {
                if (this.InfoListino.PrezzoC == value) return;
                this.InfoListino.PrezzoC = value;
                OnPropertyChanged("PrezzoC");
                OnPropertyChanged("RicaricoC");
            }
        }
        [JsonIgnore]
        public decimal RicaricoC
        {
            get
            {
                if (this.Lotto == null || this.Lotto.Costo == 0) return 0;
                // Same formula as RicaricoA, applied to price C.
                return 100 * (this.InfoListino.PrezzoC - this.Lotto.Costo) / this.Lotto.Costo;
            }
            set
            {
                OnPropertyChanged("RicaricoC");
            }
        }

        [JsonIgnore]
        public Boolean Attivo
        {
            get
            {
                return this.InfoListino.AttivoListino;
            }
            set
            {
                if (this.InfoListino.AttivoListino == value) return;
                this.InfoListino.AttivoListino = value;
                OnPropertyChanged("Attivo");
            }
        }

        /// <summary>
        /// True only when the lot's barcode contains "i-". A missing lot or barcode gives false.
        /// </summary>
        public Boolean IsInterno { get => (this.Lotto?.BarCode?.Contains("i-")).GetValueOrDefault(); }

        [JsonIgnore]
        public Boolean InEvidenza
        {
            get
            {
                return this.InfoListino.InEvidenza;
            }
            set
            {
                if (this.InfoListino.InEvidenza == value) return;
                this.InfoListino.InEvidenza = value;
                OnPropertyChanged("InEvidenza");
            }
        }

        [JsonIgnore]
        public string Messaggio
        {
            get
            {
                return this.InfoListino.Messaggio;
            }
            set
            {
                if (this.InfoListino.Messaggio == value) return;
                this.InfoListino.Messaggio = value;
                // The new text is stored at once, while its notification waits for the timer to
                // settle.
                TimerStart();
            }
        }

        /// <summary>
        /// A pending timer is stopped and started again, which restarts its one-second wait.
        /// Otherwise a new timer is created. The handler disposes the timer on its first tick, so
        /// each burst of edits gives one notification.
        /// </summary>
        private void TimerStart()
        {
            lock (_thlock)
            {
                if (_th != null)
                {
                    _th.Stop();
                    _th.Start();
                }
                else
                {
                    _th = new Timer();
                    _th.Interval = 1000; // 1 second = 1000 milliseconds
                    _th.Elapsed += _th_Elapsed;
                    _th.Start();
                }
            }
        }

        private void _th_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The notification arrives on a timer thread, not the UI thread. A late tick of a
            // timer that is already gone is dropped.
            lock (_thlock)
            {
                if (_th != sender)
                    return;
                // The timer is disabled, disposed and cleared while the lock is held, so that an
                // edit arriving during the notification starts a new timer. The notification
                // itself runs after the lock is released.
                _th.Enabled = false;
                _th.Dispose();
                _th = null;
            }
            OnPropertyChanged("Messaggio");
        }

        [JsonIgnore]
        public string CodiceVariante
        {
            get
            {
                // Computed once and cached, so later changes to products or to the lot description
                // are not picked up. The field is set to empty first, so a failed match is cached
                // as well.
                if (_codiceVariante == null)
                {
                    this._codiceVariante = "";
                    Prodotto prod = AppManager.Prodotti.Items.FirstOrDefault(o => o.Codice == this.CodiceArticolo);
                    if (prod != null && prod.Variazioni != null && prod.Variazioni.Count > 0)
                    {
                        // Picks the first variation whose description equals the saved lot's
                        // description, and uses its sku only when that sku is not empty.
                        WooCommerceNET.WooCommerce.v3.Variation var = prod.Variazioni.FirstOrDefault(o => o.description == LottoBackup.Descrizione);
                        if (var != null && !string.IsNullOrEmpty(var.sku))
                            this._codiceVariante = var.sku;
                    }
                }

                return _codiceVariante;
            }
        }

        #endregion
    }
}
