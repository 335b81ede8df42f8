/*
 * Declares an asynchronous store for items of type T. It is opened on a named store, then supports
 * adding, updating, deleting, fetching by id or by parameters, and loading through callbacks.
 */
using System;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;

using Xamarin.Forms;

using BrivoTia.Persist;
using BrivoTia.Models;
using BrivoTia.Models.Documenti;

namespace BrivoTia
{
    /// <summary>
    /// Called once for each Item passed to it.
    /// </summary>
    public delegate void Carica(Item item);

    public interface IDataStore<T>
    {
        bool IsInit { get; }

        Task InitAsync(string store, List<PersistFieldInfo> info = null);
        Task<bool> AddItemAsync(T item, Hashtable fieldValues = null);
        Task<bool> UpdateItemAsync(T item, Hashtable fieldValues= null);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<List<T>> GetItemsAsyncDirect(String[] param);
        /// <summary>
        /// Delivers results through the carica and rimuovi callbacks and returns nothing.
        /// </summary>
        void LoadAsyncItemsAsync(Carica carica, Carica rimuovi, bool descending= false, bool annoRegolato = false, int lastCreated = 0);
        void LoadLastItemsAsync(Carica aggiorna, DateTime data);
        Task<bool> LoadArchivedAsync(string archivio, Carica caricamento);
        String Date(DateTime ini);
    }
}
