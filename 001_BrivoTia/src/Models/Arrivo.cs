/*
 * Holds a supplier delivery: gross weight and tare, an optional registered document, a causale and
 * the lots received. Lots are serialized only as ids in IdLotti. Lotti is an unserialized view
 * resolved through AppManager.Lotti on first read, and a CollectionChanged handler on it copies
 * later adds, removals and clears back into IdLotti. Codes, labels and a newest-first ordering are
 * derived from DataArrivo, NumCode and the supplier.
 */
using BrivoTia.Persist;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace BrivoTia.Models
{
    public class Arrivo : Item
    {
        public  Arrivo()
        {
            _idlotti = new List<string>();

            _lotti = new ObservableCollection<Lotto>();
            LottiResi = new ObservableCollection<Lotto>();
        }
        
        /// <summary>
        /// Returns the instance itself. JsonIgnore keeps this self-reference out of the JSON, where
        /// Json.NET would otherwise stop on a reference loop.
        /// </summary>
        [JsonIgnore]public Arrivo Item { get => this; }
        private List<string> _idlotti;
        public List<string> IdLotti
        {

            get { return _idlotti; }
            set
            {
                _idlotti = value;
                // Clearing the cache makes the next Lotti read rebuild from the new ids; the
                // handler is detached first, so the Reset does not clear the new ids.
                ((INotifyCollectionChanged)_lotti).CollectionChanged -= new NotifyCollectionChangedEventHandler(Lotti_CollectionChanged);
                _lotti.Clear();
            }
        }
        /// <summary>
        /// A null or empty IdDocumento falls back to the base value, which Item gives as null. Once
        /// a document id is set, the arrival date is used.
        /// </summary>
        [JsonIgnore] public override DateTime? DataRiferimento { 
            get {
                if (string.IsNullOrEmpty(IdDocumento)) return base.DataRiferimento;
                   
                else return DataArrivo; } }

        public ObservableCollection<Lotto> LottiResi { get; set; }

        private ObservableCollection<Lotto> _lotti;
        [JsonIgnore] 
        public ObservableCollection<Lotto> Lotti
        {
            get
            {
                // An empty cache is rebuilt from _idlotti. The handler is detached first because
                // each Add would otherwise append the id to _idlotti while the foreach walks it,
                // which throws InvalidOperationException. Removing the handler before adding it
                // also keeps a single subscription.
                if (_lotti.Count == 0)
                {
                    ((INotifyCollectionChanged)_lotti).CollectionChanged -= new NotifyCollectionChangedEventHandler(Lotti_CollectionChanged);

                    foreach (string i in _idlotti)
                    {
                        var tmp = AppManager.Lotti.GetLotto(i);
                        // Ids that GetLotto cannot resolve are skipped but stay in _idlotti. If
                        // none resolve, the cache stays empty and every read repeats the lookups.
                        if (tmp!= null)
                           _lotti.Add(tmp);
                    }
                    ((INotifyCollectionChanged)_lotti).CollectionChanged += new NotifyCollectionChangedEventHandler(Lotti_CollectionChanged);
                }


                return _lotti;

            }
            // The ids are rebuilt from the new collection, which the handler then follows.
            set
            {
                ((INotifyCollectionChanged)_lotti).CollectionChanged -= new NotifyCollectionChangedEventHandler(Lotti_CollectionChanged);
                _lotti = value;
                // Replaying a Reset and then an Add of every element rewrites the ids: a value
                // holding lots A and B leaves _idlotti as [A, B].
                Lotti_CollectionChanged(value, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                Lotti_CollectionChanged(value, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<Lotto>(value)));
                ((INotifyCollectionChanged)_lotti).CollectionChanged += new NotifyCollectionChangedEventHandler(Lotti_CollectionChanged);
            }
        }
        /// <summary>
        /// Only Reset, Remove and Add change _idlotti. A removal drops every copy of the lot's id,
        /// so a duplicated id vanishes even when only one copy is removed.
        /// </summary>
        void Lotti_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset) _idlotti.Clear();
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (Lotto lot in e.OldItems)
                {
                    _idlotti.RemoveAll(o => o == lot.Id);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Lotto lot in e.NewItems)
                {
                    _idlotti.Add(lot.Id);
                }

            }

        }
        private string _idFornitore;
        public string IdFornitore
        {
            get { return _idFornitore; }
            set { SetProperty(ref _idFornitore, value); }
        }
        private decimal _peso;
        public decimal Peso
        {
            get { return _peso; }
            set { SetProperty(ref _peso, value); }
        }
        private decimal _tara;
       public decimal Tara
        {
            get { return _tara; }
            set {SetProperty(ref _tara, value); }
        }
        private string _idImballo;
        public string IdImballo
        {
            get{ return _idImballo; }
            set{ SetProperty(ref _idImballo, value); }
        }
        public DateTime? DataDocumento { get; set; }
        public string NumeroDocumento { get; set; }
        public DateTime DataArrivo { get; set; }
        [JsonIgnore] public decimal PesoNetto { get { return Peso - Tara; } }
        /// <summary>
        /// Built from the year of DataArrivo, a dot, then NumCode zero-padded to five digits:
        /// NumCode 42 gives the year followed by .00042. Codice below builds the same string.
        /// </summary>
        [JsonIgnore] public string CodiceArrivo { get { return DataArrivo.Year.ToString() + "." + NumCode.ToString().PadLeft(5,'0'); } }
        public CausaleArrivo Causale{ get; set; }
        public string IdDocumento { get; set; }
        [JsonIgnore] public string  FornitoreName { get => AppManager.Fornitori.GetItem(IdFornitore)?.Nome; }
        [JsonIgnore] public string Codice { get => DataArrivo.Year.ToString() + "." + NumCode.ToString().PadLeft(5, '0'); }
        /// <summary>
        /// Compares the other arrival's date with this one, reversing the natural order so that
        /// sorting puts the latest DataArrivo first.
        /// </summary>
        public override int CompareTo(Item item)
        {
            if (item is Arrivo)
                return ((Arrivo)item).DataArrivo.CompareTo(DataArrivo);
            else
                return base.CompareTo(item);
        }


        [JsonIgnore] public override string Text { get => _idFornitore; set => IdFornitore = value; }

        [JsonIgnore] public override string Description { 
            get {
                // Without a document id the label says NON registrato. Otherwise it shows the
                // causale name split by SplitCamelCase, the number and the short date.
                var doc = "NON registrato";
                if (IdDocumento != null)
                {
                    doc = $"{Causale.ToString().SplitCamelCase()} n° {NumeroDocumento} del {DataDocumento:d}";
                }
                return $"Data: {DataArrivo:d} - Peso {Peso:n1} - Documento: {doc}";
            }
            set { }
        }
    }
}
