using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrivoTia.Models;
using BrivoTia.Persist;

namespace BrivoTia
{
    /// <summary>
    /// The app's data store: one PersistUnit per item in the named store of
    /// AppManager.PrimaryAdapter. The service gives each new unit the next Id of its store, which
    /// becomes the item's NumCode, and stamps LastMod, which becomes its LastSaved.
    /// </summary>
    public class MockDataStore<T> : IDataStore<T> where T : Item
    {
        private string _store;
        private List<PersistFieldInfo> _info;

        public bool IsInit { get; private set; }

        public Task InitAsync(string store, List<PersistFieldInfo> info = null)
        {
            _store = store;
            _info = info;
            IsInit = true;
            return Task.CompletedTask;
        }

        private PersistUnit Unit(T item, Hashtable fieldValues, PersistUnitStatus status)
        {
            return new PersistUnit()
            {
                Name = _store,
                Uid = Guid.Parse(item.Id),
                Status = status,
                Blob = Serializzatore<T>.Serializza(item, false),
                FieldsValue = fieldValues ?? new Hashtable(),
                FieldsInfo = _info ?? new List<PersistFieldInfo>()
            };
        }

        private static T FromUnit(PersistUnit pu)
        {
            var item = Serializzatore<T>.Deserializza(pu.Blob, false);
            item.NumCode = pu.Id;
            item.LastSaved = pu.LastMod;
            return item;
        }

        /// <summary>
        /// An item that comes without an Id gets a new one here.
        /// </summary>
        public async Task<bool> AddItemAsync(T item, Hashtable fieldValues = null)
        {
            if (string.IsNullOrEmpty(item.Id))
                item.Id = Guid.NewGuid().ToString();
            var saved = await AppManager.PrimaryAdapter.SaveAsync(Unit(item, fieldValues, PersistUnitStatus.New));
            item.NumCode = saved.Id;
            item.LastSaved = saved.LastMod;
            return true;
        }

        public async Task<bool> UpdateItemAsync(T item, Hashtable fieldValues = null)
        {
            var saved = await AppManager.PrimaryAdapter.SaveAsync(Unit(item, fieldValues, PersistUnitStatus.Updated));
            item.LastSaved = saved.LastMod;
            return true;
        }

        public async Task<bool> DeleteItemAsync(string id)
        {
            await AppManager.PrimaryAdapter.DeleteAsync(new PersistUnit() { Name = _store, Uid = Guid.Parse(id) });
            return true;
        }

        public async Task<T> GetItemAsync(string id)
        {
            var pu = await AppManager.PrimaryAdapter.ReadAsync(Guid.Parse(id), _store);
            return pu == null ? null : FromUnit(pu);
        }

        public async Task<List<T>> GetItemsAsyncDirect(string[] param)
        {
            return (await ReadAll(_store)).Select(FromUnit).ToList();
        }

        private static async Task<List<PersistUnit>> ReadAll(string store)
        {
            return await AppManager.PrimaryAdapter.ReadListAsync(new PersistUnit() { Name = store });
        }

        /// <summary>
        /// Hands every item to carica, in store order (newest first when descending), before it
        /// returns; with lastCreated only that many of the newest.
        /// </summary>
        public void LoadAsyncItemsAsync(Carica carica, Carica rimuovi, bool descending = false, bool annoRegolato = false, int lastCreated = 0)
        {
            // Read on the thread pool, so that a caller on the UI thread does not wait on itself.
            var units = Task.Run(() => ReadAll(_store)).GetAwaiter().GetResult().OrderBy(o => o.Id).ToList();
            if (lastCreated > 0)
                units = units.Skip(Math.Max(0, units.Count - lastCreated)).ToList();
            if (descending)
                units.Reverse();
            foreach (var pu in units)
                carica(FromUnit(pu));
        }

        /// <summary>
        /// Hands on the items saved since the date, then the COMPLETED marker.
        /// </summary>
        public async void LoadLastItemsAsync(Carica aggiorna, DateTime data)
        {
            try
            {
                foreach (var pu in (await ReadAll(_store)).Where(o => o.LastMod >= data).OrderBy(o => o.Id))
                    aggiorna(FromUnit(pu));
            }
            catch (Exception ee)
            {
                Xamarin.Forms.MessagingCenter.Send(ee, "Error");
            }
            aggiorna(new Item() { Text = "COMPLETED" });
        }

        public async Task<bool> LoadArchivedAsync(string archivio, Carica caricamento)
        {
            foreach (var pu in (await ReadAll(archivio)).OrderBy(o => o.Id))
                caricamento(FromUnit(pu));
            return true;
        }

        public string Date(DateTime ini)
        {
            return ini.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
