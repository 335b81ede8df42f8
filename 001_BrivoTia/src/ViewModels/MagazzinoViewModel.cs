/*
 * Manages warehouse stock: a live list of Stock items, each wrapping a Lotto and its list of
 * Scarichi (unloads), plus a separate archive view model for exhausted stock. The constructor
 * subscribes to MessagingCenter events about lots and weighings (Pesata), so from construction on,
 * lot edits, additions and deletions are mirrored onto the stock lists and pushed to the online
 * shop through AppManager. The code changes stock mostly by sending AddStock, EditStock,
 * DeleteStock and the matching ArchivioStock messages for other subscribers to act on, wrapping
 * archive moves in AppManager transactions. Barcode lookups, groupings by article code and
 * supplier statistics read both lists, usually the live list first.
 */
using BrivoTia.Models;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using WooCommerceNET.WooCommerce.v3;
using Xamarin.Forms;
using BrivoTia.Util;

namespace BrivoTia.ViewModels
{
    /// <summary>
    /// Stock items here are grouped and counted by CodiceArticolo; the remaining quantity of a lot
    /// is always derived as Lotto.Quanto minus the sum of Pezzi over its Scarichi.
    /// </summary>
    public class MagazzinoViewModel : ItemsViewModel<Stock>
    {
        /// <summary>
        /// Archive of exhausted stock, created in the constructor; the barcode lookups,
        /// GetFromArchivio, the statistics and AggiornaMagazzino fall back to or include its Items.
        /// </summary>
        StoricoModelView _storico = null;

        public MagazzinoViewModel()
        {
            Title = "Magazzino";
            SubscribeString = "Stock";
            DataStoreName = "UWP_Magazzino";
            _storico = new StoricoModelView();
            LoadDescending = true;
            // Subscriptions are made last, so every handler finds _storico already created.
            Intercept();
        }
        internal StoricoModelView Storico
        {
            get => _storico; set => _storico = value;
        }
        /// <summary>
        /// The archive is initialised before the base list, and only when the workstation is not
        /// Esterna; otherwise its Items are not loaded by this call.
        /// </summary>
        public override void InitAsync(bool start_load = false)
        {
            if (AppManager.Postazione != TipoPostazione.Esterna)
                _storico.InitAsync(start_load);
            base.InitAsync(start_load);
        }
        /// <summary>
        /// Case-insensitive; the article code matches as a substring, the lot and variant codes
        /// only exactly. Among matches the stock with the most PezziResidui wins, e.g. matches
        /// holding 3 and 7 residual pieces return the 7; OrderByDescending is stable, so ties go to
        /// the earlier item in Items. Returns null when nothing matches. CodiceArticolo,
        /// Lotto.Codice and CodiceVariante must be non-null, since ToLower is called on them.
        /// </summary>
        internal Stock GetFirstBarcode(string barcode)
        {
            var barra = barcode.ToLower();
            var temp = Items.Where(o =>
            o.CodiceArticolo.ToLower().Contains(barra) ||
            o.Lotto.Codice.ToLower() == barra || o.CodiceVariante.ToLower() == barra).ToList();

            if (temp.Count > 0)
            {
                var gp = temp.OrderByDescending(o => o.PezziResidui).ToList();
                return gp[0];
            }

            return null;
        }
        /// <summary>
        /// Searches the live list only, first match in Items order. A missing BarCode just fails to
        /// match, but Lotto.Codice must be non-null.
        /// </summary>
        internal Stock GetBarcode(string barcode)
        {
            var barco = barcode.ToLower();
            return Items.FirstOrDefault(o => o.Lotto.BarCode?.ToLower() == barco || o.Lotto.Codice.ToLower() == barco);
        }
        /// <summary>
        /// Same predicate as GetBarcode, but falls back to the archive when the live list has no
        /// match, so a live stock always wins over an archived one.
        /// </summary>
        internal Stock GetAllBarcode(string barcode)
        {
            var barco = barcode.ToLower();
            var ris = Items.FirstOrDefault(o => o.Lotto.BarCode?.ToLower() == barco || o.Lotto.Codice.ToLower() == barco);
            return ris ?? _storico.Items.FirstOrDefault(o => o.Lotto.BarCode?.ToLower() == barco || o.Lotto.Codice.ToLower() == barco);
        }
        /// <summary>
        /// Matches the barcode alone, ignoring case.
        /// </summary>
        internal Stock GetAllBarcodeSolo(string barcode)
        {
            // The lot Codice is not compared here, so a lot without a BarCode cannot be found by
            // this method.
            var barco = barcode.ToLower();
            var ris = Items.FirstOrDefault(o => o.Lotto.BarCode?.ToLower() == barco);
            return ris ?? _storico.Items.FirstOrDefault(o => o.Lotto.BarCode?.ToLower() == barco);
        }

        /// <summary>
        /// Decides how a saved lot reaches the stock lists. A live stock holding it gets the new
        /// Lotto, a new InfoListino when the lot provides one, and an EditStock message. Otherwise
        /// an archived stock gets the Lotto and an EditArchivioStock message. Otherwise a new Stock
        /// is announced with AddStock. Saving is left to the message handlers.
        /// </summary>
        private void CheckLotto(Lotto lotto)
        {
            var item = Items.Where(o => o.Lotto.Id == lotto.Id).FirstOrDefault();
            if (item != null)
            {
                item.Lotto = lotto;
                var infolis = lotto.GetStockInfoListino();
                if (infolis != null)
                    item.InfoListino = infolis;
                MessagingCenter.Send(item, "EditStock");
            }
            else
            {
                var stockArchi = GetFromArchivio(lotto.Id);
                if (stockArchi != null)
                {
                    stockArchi.Lotto = lotto;
                    MessagingCenter.Send(stockArchi, "EditArchivioStock");
                    return;
                }
                var stock = new Stock(lotto);
                // A new lot inherits the price list of an active-listed stock with the same
                // article, supplier and cost; PrezzoC is then reset to this lot's own price.
                var attivo = Items.FirstOrDefault(o => o.InfoListino.AttivoListino && o.CodiceArticolo == lotto.CodiceArticolo && o.Lotto.IdFornitore == lotto.IdFornitore && o.Lotto.Costo == lotto.Costo);
                if (attivo != null)
                {
                    stock.InfoListino = attivo.InfoListino.BinaryClone();
                    stock.InfoListino.PrezzoC = stock.Lotto.Prezzo;
                }
                MessagingCenter.Send(stock, "AddStock");
            }
        }
        /// <summary>
        /// Called once from the constructor; all handlers run on the view model instance that
        /// subscribed.
        /// </summary>
        private void Intercept()
        {
            // A weighing made on the Scarico page unloads its lots from the stock.
            MessagingCenter.Subscribe<Pesata>(this, "AddPesata", AggiornaMagazzino);
            MessagingCenter.Subscribe<Pesata>(this, "EditPesata", AggiornaMagazzino);
            // Both handlers only raise PropertyChanged for Gruppi, so bound views re-read it and
            // GetGruppi recomputes the groups.
            MessagingCenter.Subscribe<List<Stock>>(this, "CompletedStock", (listitem) =>
            {
                OnPropertyChanged("Gruppi");
            });
            MessagingCenter.Subscribe<Stock>(this, "ModifyListStock", (item) =>
            {
                OnPropertyChanged("Gruppi");
            });
            MessagingCenter.Subscribe<Lotto>(this, "PostEditLotto", (lotto) =>
            {
                // CheckLotto runs before the shop update, so the stock lists reflect the edit
                // first.
                CheckLotto(lotto);
                // Pushes only the change in packages; e.g. Precedente 10 and Colli 12 sends +2,
                // Colli 7 sends -3. The cast truncates any fractional part of Precedente.
                int differenza = lotto.Colli - (int)lotto.Precedente;
                AggiornaEcom(lotto, differenza);
            });
            MessagingCenter.Subscribe<Lotto>(this, "PostAddLotto", (lotto) =>
            {
                CheckLotto(lotto);
                // A new lot adds all its packages to the shop count.
                AggiornaEcom(lotto, lotto.Colli);
            });
            MessagingCenter.Subscribe<Lotto>(this, "PostDeleteLotto", (lotto) =>
            {
                // A live stock is deleted with DeleteStock; only when none exists is the archived
                // one deleted instead.
                var item = Items.Where(o => o.Lotto.Id == lotto.Id).FirstOrDefault();
                if (item != null)
                    MessagingCenter.Send(item, "DeleteStock");
                else
                {//mandalo all archivio storico
                    var stockArchi = GetFromArchivio(lotto.Id);
                    if (stockArchi != null)
                        MessagingCenter.Send(stockArchi, "DeleteArchivioStock");
                }
                // The shop count drops by the lot's packages whether or not any stock was found.
                AggiornaEcom(lotto, -lotto.Colli);
            });
        }
        /// <summary>
        /// Sends a relative change, not an absolute count. As async void it cannot be awaited, so
        /// callers go on before the shop call ends. Nothing is sent when no product has the lot's
        /// article code, or when a variable product has no variation whose description equals the
        /// lot's Descrizione.
        /// </summary>
        async void AggiornaEcom(Lotto lotto, int quanto)
        {
            var articolo = AppManager.Prodotti.Items.FirstOrDefault(o => o.Codice == lotto.CodiceArticolo);
            if (articolo != null)
            {
                if (articolo.WooProduct.type == "variable")
                {
                    var variante = articolo.Variazioni.FirstOrDefault(o => o.description == lotto.Descrizione);
                    if (variante != null)
                        await AppManager.ChangeStock(articolo.WooProduct.id.Value, quanto, variante.id.Value);
                }
                else
                {
                    await AppManager.ChangeStock(articolo.WooProduct.id.Value, quanto);
                }
            }
        }
        /// <summary>
        /// Sets absolute shop counts for every article group. When the list is not loaded yet, it
        /// only starts loading and returns without syncing, so it has to be called again once
        /// loading completes.
        /// </summary>
        internal async Task SyncScorteECommerce()
        {
            if (!LoadComplete)
            {
                LoadItemsCommand.Execute(null);
                return;
            }
            // A string-typed null selects the string overload of GetGruppi; a literal null would
            // be ambiguous with the List<string> overload. That overload does not drop exhausted
            // items, and the range runs from 2018-01-01 to now.
            string zero = null;
            var listone = GetGruppi(Items.ToList(), zero, zero, new DateTime(2018, 1, 1), DateTime.Now);
            foreach (var gruppo in listone)
            {
                try
                {
                    var articolo = AppManager.Prodotti.Items.FirstOrDefault(o => o.Codice == gruppo.First().CodiceArticolo);
                    if (articolo != null)
                    {
                        if (articolo.WooProduct.type == "variable")
                        {
                            int toto = 0;
                            foreach (var varia in articolo.Variazioni.ToList())
                            {
                                var filtra = gruppo.Where(o => o.Lotto != null && o.Lotto.Descrizione == varia.description);
                                // Pieces left in stock. E.g. Quanto 30 with 25 pieces unloaded
                                // gives 5; with Colli 8 the count sent is capped to 5, and 35
                                // unloaded gives -5, which the floor below turns into 0.
                                int quanto = filtra.Sum(o => o.Lotto.Quanto) - (int)filtra.Sum(o => o.Scarichi.Sum(oo => oo.Pezzi));
                                var colli = filtra.Sum(o => o.Lotto.Colli);
                                if (quanto < colli)
                                    colli = quanto;
                                if (colli < 0)
                                    colli = 0;
                                // Only writes the article code to the console; the count sent is
                                // unchanged.
                                if (colli > 20)
                                    Console.WriteLine(articolo.Codice);
                                await AppManager.SetStock(articolo.WooProduct.id.Value, colli, varia.id.Value);
                                // The parent product then gets the sum of its variation counts.
                                toto += colli;
                                // Spaces out calls: 250 ms between variation updates, 2000 ms
                                // between products.
                                await Task.Delay(250);
                            }
                            await AppManager.SetStock(articolo.WooProduct.id.Value, toto);
                        }
                        else
                        {
                            int quanto = gruppo.Sum(o => o.Lotto.Quanto) - (int)gruppo.Sum(o => o.Scarichi.Sum(oo => oo.Pezzi));
                            var colli = gruppo.Sum(o => o.Lotto.Colli);
                            // Here too the value is capped by the remainder and floored at 0.
                            if (quanto < colli)
                                colli = quanto;
                            if (colli < 0)
                                colli = 0;
                            await AppManager.SetStock(articolo.WooProduct.id.Value, colli);
                        }
                        await Task.Delay(2000);
                    }
                }
                catch (Exception ee) { Console.WriteLine(ee.Message); }
            }
        }
        /// <summary>
        /// Builds summary Lotto objects for display; they are not stored. A variable product gets
        /// one per variation, any other product exactly one, and a null product gives an empty
        /// list. Only the live list is read, with no IsEsaurito filter.
        /// </summary>
        internal List<Lotto> CalcolaGiacenza(Prodotto _prodotto)
        {
            List<Lotto> ris = new List<Lotto>();
            if (_prodotto != null)
            {
                if (_prodotto.WooProduct.type == "variable")
                {
                    foreach (var varia in _prodotto.Variazioni)
                    {
                        var vars = Items.Where(a => a.CodiceArticolo == _prodotto.Codice && a.Lotto.Descrizione == varia.description);
                        // sale_price must have a value for every variation, since .Value is read.
                        var item = new Lotto() { CodiceArticolo = _prodotto.Codice, Quanto = vars.Sum(o => o.Lotto.Quanto) - (int)vars.Sum(o => o.Scarichi.Sum(a => a.Pezzi)), Colli = vars.Sum(o => o.Lotto.Colli), Prezzo = _prodotto.PrezzoNegozio, PrezzoConsigliato = varia.sale_price.Value };
                        foreach (var ff in varia.attributes)
                        {
                            // Varieta joins the options of attributes AppManager recognises as
                            // variations, each followed by a space, e.g. options Red and L give
                            // "Red L ".
                            if (AppManager.IsVariation(ff.id.Value))
                                item.Varieta = item.Varieta + ff.option + " ";
                        }
                        // Colli is capped at Quanto but, unlike the shop sync, not floored at 0.
                        if (item.Quanto < item.Colli)
                            item.Colli = item.Quanto;
                        ris.Add(item);
                    }
                }
                else
                {
                    var lotti = Items.Where(a => a.CodiceArticolo == _prodotto.Codice);
                    var item = new Lotto() { CodiceArticolo = _prodotto.Codice, Quanto = lotti.Sum(o => o.Lotto.Quanto) - (int)lotti.Sum(o => o.Scarichi.Sum(a => a.Pezzi)), Colli = lotti.Sum(o => o.Lotto.Colli), Prezzo = _prodotto.PrezzoNegozio, PrezzoConsigliato = _prodotto.Prezzo };
                    if (item.Quanto < item.Colli)
                        item.Colli = item.Quanto;
                    ris.Add(item);
                }
            }
            return ris;
        }
        /// <summary>
        /// On Edit the incoming item takes the Scarichi of the item already held, so an Edit cannot
        /// replace the unloads and always returns true without calling the base; other operations
        /// are left to the base.
        /// </summary>
        protected override bool BeforeDataStore(Stock item, string operation)
        {
            if (operation == "Edit")
            {
                var orig = GetItem(item.Id);
                if (orig != null)
                {
                    item.Scarichi = orig.Scarichi;
                }
                return true;
            }
            return base.BeforeDataStore(item, operation);
        }

        /// <summary>
        /// True when the id is absent from the live list; the stock's own IsEsaurito flag is not
        /// read.
        /// </summary>
        internal bool IsEsaurito(string idStock)
        {
            return Items.FirstOrDefault(o => o.Id == idStock) is null;
        }

        /// <summary>
        /// Applies a weighing to the stock it touches, for both new and edited weighings. It
        /// gathers the stocks that already hold an unload of this weighing plus the live or
        /// archived stock of each of its lots, reloads each one from its store, removes every
        /// unload of this weighing, adds fresh ones, then saves and updates the shop. Because old
        /// unloads are removed first, an edit from 3 to 5 pieces leaves 5 unloaded, not 8, and a
        /// lot dropped from the weighing gets its pieces back.
        /// </summary>
        public async void AggiornaMagazzino(Pesata pesata)
        {
            var listone = Items.Where(o => o.Scarichi.FirstOrDefault(a => a.IdPesata == pesata.Id) != null).ToList();
            foreach (var lotto in pesata.Lotti)
            {
                if (lotto.Lotto.CodiceArticolo == "varie")
                    continue;
                // Checking listone first keeps a stock from entering the list twice, even when a
                // lot repeats in the weighing.
                Stock vapo = listone.Find(o => o.IdLotto == lotto.IdLotto);
                if (vapo == null)
                {
                    Stock stock = Items.FirstOrDefault(o => o.IdLotto == lotto.IdLotto);
                    if (stock == null)
                        stock = Storico.Items.FirstOrDefault(o => o.IdLotto == lotto.IdLotto);
                    if (stock != null)
                        listone.Add(stock);
                }
            }
            foreach (var stock in listone)
            {
                Stock rea;
                if (stock.IsEsaurito)
                    rea = await Storico.DataStore.GetItemAsync(stock.Id);
                else
                    rea = await DataStore.GetItemAsync(stock.Id);
                if (rea != null)
                {
                    stock.Scarichi = rea.Scarichi;
                    stock.Lotto = rea.Lotto;
                }
                // Copied with ToList so the loop can remove from Scarichi without changing the
                // sequence it walks.
                var scarichi = stock.Scarichi.Where(o => o.IdPesata == pesata.Id).ToList();
                foreach (var scarico in scarichi)
                    stock.Scarichi.Remove(scarico);
            }
            // With Causale Altro the old unloads are removed and none are added, which undoes the
            // weighing for stock.
            if (pesata.Causale != CausalePesata.Altro)
            {
                foreach (var lotto in pesata.Lotti)
                {
                    if (lotto.Lotto.CodiceArticolo == "varie")
                        continue;
                    var stock = listone.FirstOrDefault(o => o.IdLotto == lotto.IdLotto);
                    if (stock != null)
                    {
                        // A return to the supplier stores negative weight and pieces; e.g.
                        // returning 2 pieces adds Pezzi -2, which raises the remainder Quanto
                        // minus the sum of Pezzi by 2.
                        if (pesata.Causale == CausalePesata.ResoAlFornitore)
                        {
                            stock.Scarichi.Add(new Scarico
                            {
                                Causale = pesata.Causale,
                                Data = pesata.Data,
                                IdLotto = lotto.Lotto.Id,
                                IdLottoOrdinato = lotto.Id,
                                IdPesata = pesata.Id,
                                IdCliente = pesata.IdCliente,
                                PesoNetto = -lotto.Netto,
                                Prezzo = lotto.Prezzo,
                                Pezzi = -lotto.NumeroColli,
                                IdDocumento = pesata.IdDocumento
                            }
                            );
                        }
                        else
                        {
                            stock.Scarichi.Add(new Scarico
                            {
                                Causale = pesata.Causale,
                                Data = pesata.Data,
                                IdLotto = lotto.Lotto.Id,
                                IdLottoOrdinato = lotto.Id,
                                IdPesata = pesata.Id,
                                IdCliente = pesata.IdCliente,
                                PesoNetto = lotto.Netto,
                                Prezzo = lotto.Prezzo,
                                Pezzi = lotto.NumeroColli,
                                IdDocumento = pesata.IdDocumento
                            }
                            );
                        }
                    }
                    else
                    {
                        Console.WriteLine("Ci siamo persi un lotto");
                    }
                }
            }
            // Each stock is saved to the store matching its IsEsaurito flag, the same rule used
            // when reloading.
            foreach (var stock in listone)
            {
                if (stock.IsEsaurito)
                    await Storico.DataStore.UpdateItemAsync(stock);
                else
                    await DataStore.UpdateItemAsync(stock);
            }
            AggiornaDisponibilitaEcom(pesata);
        }

        /// <summary>
        /// Unlike AggiornaEcom it sets absolute counts, computed as the sum of ResiduoEcom over
        /// live stock of the article, or of the article and description for a variable product. A
        /// weighing with several lots of the same article sends the same figure once per lot.
        /// </summary>
        async void AggiornaDisponibilitaEcom(Pesata pesata)
        {
            foreach (var lotto in pesata.Lotti)
            {
                if (lotto.Lotto.CodiceArticolo == "varie")
                    continue;
                var articolo = AppManager.Prodotti.Items.FirstOrDefault(o => o.Codice == lotto.Lotto.CodiceArticolo);
                if (articolo != null)
                {
                    if (articolo.WooProduct.type == "variable")
                    {
                        var variante = articolo.Variazioni.FirstOrDefault(o => o.description == lotto.Lotto.Descrizione);
                        // Sets the online figure to the ResiduoEcom of every live lot of this
                        // variation; archived lots count as 0.
                        int quanto = Items.Where(o => o.CodiceArticolo == lotto.Lotto.CodiceArticolo && o.Lotto.Descrizione == lotto.Lotto.Descrizione).Sum(o => o.ResiduoEcom);
                        if (variante != null)
                            await AppManager.SetStock(articolo.WooProduct.id.Value, quanto, variante.id.Value);
                    }
                    else
                    {
                        int quanto = Items.Where(o => o.CodiceArticolo == lotto.Lotto.CodiceArticolo).Sum(o => o.ResiduoEcom);
                        await AppManager.SetStock(articolo.WooProduct.id.Value, quanto);
                    }
                }
            }
        }
        /// <summary>
        /// Updates only an archived stock holding the lot; if the lot is live or unknown, nothing
        /// happens.
        /// </summary>
        internal void AggiornaInterno(Lotto lotto)
        {
            var stockArchi = GetFromArchivio(lotto.Id);
            if (stockArchi != null)
            {
                stockArchi.Lotto = lotto;
                MessagingCenter.Send(stockArchi, "EditArchivioStock");
            }
        }
        /// <summary>
        /// Moves a stock to the archive. The stored live copy is used when found, else the stock
        /// passed in; both copies are flagged exhausted. Inside one AppManager transaction the
        /// stock is added to the archive, or the existing archived copy is edited, and then deleted
        /// from the live list. When an archived copy exists, the edit carries that copy, so only
        /// the flags change on it.
        /// </summary>
        public async void Archivia(Stock stock)
        {
            var ss = await DataStore.GetItemAsync(stock.Id);
            var ss2 = await Storico.DataStore.GetItemAsync(stock.Id);
            if (ss is null)
                ss = stock;
            ss.IsEsaurito = true;
            if (!ss.SwitchEsaurito)
                ss.SwitchEsaurito = true;
            if (ss2 != null)
            {
                ss2.IsEsaurito = true;
                ss2.SwitchEsaurito = true;
            }
            AppManager.BeginTransaction();
            if (ss2 is null)
                MessagingCenter.Send(ss, "AddArchivioStock");
            else
                MessagingCenter.Send(ss2, "EditArchivioStock");
            if (ss != null)
                MessagingCenter.Send(ss, "DeleteStock");
            AppManager.CommitTransaction();
        }
        /// <summary>
        /// Mirror of Archivia: the archived copy, or the stock passed in, is cleared of the
        /// exhausted flags; the stock is added back to the live list, or the existing live copy is
        /// edited, then deleted from the archive, inside one transaction.
        /// </summary>
        public async void UnArchivia(Stock stock)
        {
            var ss = await DataStore.GetItemAsync(stock.Id);
            var ss2 = await Storico.DataStore.GetItemAsync(stock.Id);
            if (ss2 is null)
                ss2 = stock;
            ss2.IsEsaurito = false;
            if (ss2.SwitchEsaurito)
                ss2.SwitchEsaurito = false;
            if (ss != null)
            {
                ss.IsEsaurito = false;
                ss.SwitchEsaurito = false;
            }
            AppManager.BeginTransaction();
            if (ss is null)
                MessagingCenter.Send(ss2, "AddStock");
            else
                MessagingCenter.Send(ss, "EditStock");
            if (ss2 != null)
                MessagingCenter.Send(ss2, "DeleteArchivioStock");
            AppManager.CommitTransaction();
        }
        /// <summary>
        /// Matches on the lot id, not the stock id; the first archived stock holding that lot wins.
        /// </summary>
        Stock GetFromArchivio(string id)
        {
            return _storico.Items.FirstOrDefault(o => o.Lotto.Id == id);
        }
        /// <summary>
        /// Recomputed from the live list on every read; the setter ignores the value and only
        /// raises the change notification.
        /// </summary>
        public List<GruppoLotti> Gruppi
        {
            get => GetGruppi(); set
            {
                OnPropertyChanged("Gruppi");
            }
        }
        /// <summary>
        /// Dates cover whole days: dataFin.Date plus one day is an exclusive end, so 1 to 3 March
        /// covers 1 March 00:00 up to but excluding 4 March. Live and archived stock are both read,
        /// and unless tutti is set only lots with QuantoDisponibile above 0 count. One entry per
        /// supplier, newest UltimoCarico first; AsParallel does not keep the input order, so group
        /// order within a supplier follows that unordered list.
        /// </summary>
        public List<StatFornitore> GetStatisticheFornitori(DateTime dataIni, DateTime dataFin, bool tutti = false)
        {
            var fin = dataFin.Date.AddDays(1);
            var ini = dataIni.Date;
            List<StatFornitore> ris = new List<StatFornitore>();
            var lista = Items.AsParallel().Where(o => o.Lotto.DataCreazione < fin && o.Lotto.DataCreazione >= ini && (tutti || o.Lotto.QuantoDisponibile > 0)).ToList();
            lista.AddRange(_storico.Items.AsParallel().Where(o => o.Lotto.DataCreazione < fin && o.Lotto.DataCreazione >= ini && (tutti || o.Lotto.QuantoDisponibile > 0)));
            var temp = lista.GroupBy(o => o.Lotto.IdFornitore).ToList();
            foreach (var gp in temp)
            {
                var stat = new StatFornitore
                {
                    IdFornitore = gp.Key
                };
                stat.Gruppi = GetStatisticheFornitori(stat.IdFornitore, gp.ToList());
                ris.Add(stat);
            }
            var final = ris.OrderByDescending(o => o.UltimoCarico).ToList();

            return final;
        }
        /// <summary>
        /// Without a list it gathers live and archived stock of the supplier sorted by article
        /// code; GroupBy keeps first-seen order, so groups come out alphabetical. A list passed in
        /// is grouped in its own order.
        /// </summary>
        public List<GruppoLotti> GetStatisticheFornitori(string idfornitore, List<Stock> lista = null)
        {
            List<GruppoLotti> ris = new List<GruppoLotti>();
            if (lista == null)
            {
                lista = Items.Where(o => o.Lotto.IdFornitore == idfornitore).ToList();
                lista.AddRange(_storico.Items.Where(o => o.Lotto.IdFornitore == idfornitore));
                lista = lista.OrderBy(o => o.CodiceArticolo).ToList();
            }
            var temp = lista.GroupBy(o => o.CodiceArticolo);
            foreach (var gp in temp)
            {
                var gruppo = new GruppoLotti();
                gruppo.AddRange(gp);
                ris.Add(gruppo);
            }

            return ris;
        }
        /// <summary>
        /// Only non-exhausted live stock, one group per article code, in code order.
        /// </summary>
        public List<GruppoLotti> GetGruppi()
        {
            List<GruppoLotti> ris = new List<GruppoLotti>();
            var lb = Items.Where(o => !o.IsEsaurito).OrderBy(o => o.CodiceArticolo);
            var temp = lb.GroupBy(o => o.CodiceArticolo);
            foreach (var gp in temp)
            {
                var gruppo = new GruppoLotti();
                gruppo.AddRange(gp);
                ris.Add(gruppo);
            }
            return ris;
        }

        /// <summary>
        /// An empty or null id selects all suppliers. With cliente set, the id is matched against
        /// the IdCliente of the unloads instead of the supplier. Exhausted stock is excluded, and
        /// dates use the same whole-day range as the statistics.
        /// </summary>
        public List<GruppoLotti> GetGruppi(string idfornitore, DateTime dataIni, DateTime dataFin, bool cliente = false)
        {
            List<GruppoLotti> ris = new List<GruppoLotti>();
            var fin = dataFin.Date.AddDays(1);
            var ini = dataIni.Date;
            List<Stock> filtrati = null;
            if (string.IsNullOrEmpty(idfornitore))
                filtrati = Items.Where(o => !o.IsEsaurito && o.Lotto.DataCreazione < fin && o.Lotto.DataCreazione >= ini).OrderBy(o => o.CodiceArticolo).ToList();
            else
            {
                if (!cliente)
                    filtrati = Items.Where(o => !o.IsEsaurito && o.Lotto.IdFornitore == idfornitore && o.Lotto.DataCreazione < fin && o.Lotto.DataCreazione >= ini).OrderBy(o => o.CodiceArticolo).ToList();
                else
                    filtrati = Items.Where(o => !o.IsEsaurito && o.Lotto.DataCreazione < fin && o.Lotto.DataCreazione >= ini && o.Scarichi.FirstOrDefault(a => a.IdCliente == idfornitore) != null).OrderBy(o => o.CodiceArticolo).ToList();
            }
            var temp = filtrati.GroupBy(o => o.CodiceArticolo);
            foreach (var gp in temp)
            {
                var gruppo = new GruppoLotti();
                gruppo.AddRange(gp);
                ris.Add(gruppo);
            }

            return ris;
        }
        /// <summary>
        /// The supplier list must be non-null; an empty list applies no supplier filter. Exhausted
        /// stock is excluded and groups follow the input order.
        /// </summary>
        public List<GruppoLotti> GetGruppi(IEnumerable<Stock> lista, List<string> idfornitore, List<string> idcliente, DateTime dataIni, DateTime dataFin)
        {
            List<GruppoLotti> ris = new List<GruppoLotti>();
            var fin = dataFin.Date.AddDays(1);
            var ini = dataIni.Date;
            List<Stock> filtrati = null;
            if (idfornitore.Count > 0)
                filtrati = lista.Where(o => !o.IsEsaurito && idfornitore.Contains(o.Lotto.IdFornitore) && o.Lotto.DataCreazione < fin && o.Lotto.DataCreazione >= ini).ToList();
            else
                filtrati = lista.Where(o => !o.IsEsaurito && o.Lotto.DataCreazione < fin && o.Lotto.DataCreazione >= ini).ToList();
            var temp = filtrati.GroupBy(o => o.CodiceArticolo);
            foreach (var gp in temp)
            {
                var gruppo = new GruppoLotti();
                gruppo.AddRange(gp);
                ris.Add(gruppo);
            }

            return ris;
        }
        /// <summary>
        /// Unlike the list overload, exhausted stock is kept. An empty or null idcliente skips the
        /// client filter; otherwise only stocks with at least one unload for that client remain.
        /// </summary>
        public List<GruppoLotti> GetGruppi(IEnumerable<Stock> lista, string idfornitore, string idcliente, DateTime dataIni, DateTime dataFin)
        {
            List<GruppoLotti> ris = new List<GruppoLotti>();
            var fin = dataFin.Date.AddDays(1);
            var ini = dataIni.Date;
            List<Stock> filtrati = null;
            if (string.IsNullOrEmpty(idfornitore))
                filtrati = lista.Where(o => o.Lotto.DataCreazione < fin && o.Lotto.DataCreazione >= ini).ToList();
            else
                filtrati = lista.Where(o => o.Lotto.IdFornitore == idfornitore && o.Lotto.DataCreazione < fin && o.Lotto.DataCreazione >= ini).ToList();
            if (!string.IsNullOrEmpty(idcliente))
            {
                filtrati = filtrati.Where(o => o.Scarichi.FirstOrDefault(a => a.IdCliente == idcliente) != null).ToList();
            }
            var temp = filtrati.GroupBy(o => o.CodiceArticolo);
            foreach (var gp in temp)
            {
                var gruppo = new GruppoLotti();
                gruppo.AddRange(gp);
                ris.Add(gruppo);
            }

            return ris;
        }
        /// <summary>
        /// Same grouping as the parameterless GetGruppi, over any given list.
        /// </summary>
        public List<GruppoLotti> GetGruppi(IEnumerable<Stock> lista)
        {
            List<GruppoLotti> ris = new List<GruppoLotti>();
            var lb = lista.Where(o => !o.IsEsaurito).OrderBy(o => o.CodiceArticolo);
            var temp = lb.GroupBy(o => o.CodiceArticolo);
            foreach (var gp in temp)
            {
                var gruppo = new GruppoLotti();
                gruppo.AddRange(gp);
                ris.Add(gruppo);
            }
            return ris;
        }
        internal List<Stock> Filtered(string testo)
        {
            // Excludes internal lots. Article code and descriptions are lowercased before matching
            // but testo is not, so only a lowercase testo can match them; BarCode is compared as
            // is.
            return Items.Where(o => !o.IsInterno && ((o.Lotto.BarCode ?? "").Contains(testo) || (o.Lotto.CodiceArticolo ?? "").ToLower().Contains(testo) || (o.Lotto.Descrizione ?? "").ToLower().Contains(testo) || (o.Lotto.DescArticolo ?? "").ToLower().Contains(testo))).ToList();
        }
        /// <summary>
        /// Uses a separate store per calendar year, adds an Item with a new GUID and returns the
        /// NumCode that item holds after AddItemAsync.
        /// </summary>
        internal async Task<int> GetNextInterno()
        {
            var anno = DateTime.Today.Year;
            if (anno == 0)
                anno = DateTime.Now.Year;
            var idcreator = new MockDataStore<Item>();
            await idcreator.InitAsync($"UWP_{anno}_interni", null);
            var item = new Item() { Id = Guid.NewGuid().ToString() };
            await idcreator.AddItemAsync(item);
            return item.NumCode;
        }

        internal List<Stock> GetLottiInterni()
        {
            // Selection is by a barcode containing "i-", case-sensitive; the IsInterno flag used
            // by Filtered is not read.
            return Items.Where(o => (o.Lotto.BarCode ?? "").Contains("i-")).ToList();
        }
    }
}
