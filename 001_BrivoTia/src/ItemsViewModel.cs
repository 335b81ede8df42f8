/*
 * Keeps an observable, CompareTo-ordered list of items in step with a data store and with
 * MessagingCenter traffic. InitAsync initialises the store and then subscribes. Each Add, Edit or
 * Delete message is checked, registered with AppManager, written to the store and patched into
 * Items, then announced again as PostX and ModifyList messages. LoadItemsCommand streams every
 * item in through the Caricamento and Rimozione callbacks, and LoadLastItemsCommand merges recent
 * changes through Aggiornamento. Loads do nothing until the store reports IsInit, so InitAsync
 * must finish first.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Collections;
using Xamarin.Forms;
using BrivoTia.Models;
using System.Collections.Generic;
using BrivoTia.Persist;
using BrivoTia.Util;

namespace BrivoTia
{
    public class ItemsViewModel<T> : BaseViewModel<T>, IRollbackItem, ILoadingItems where T : Item
    {
        /// <summary>
        /// Passed to DataStore.InitAsync and also used as the suffix of the "RemoteReadCompleted"
        /// message key.
        /// </summary>
        protected string DataStoreName;
        /// <summary>
        /// Suffix for the incoming Add/Edit/Delete keys and for the outgoing PostX, ModifyList,
        /// Completed and LastLoaded keys.
        /// </summary>
        protected string SubscribeString;
        protected bool LoadDescending = false;
        protected List<string> _archiviAperti = new List<string>();
        /// <summary>
        /// When non-null, add and edit also pass the table built by FillFields to the store; when
        /// null, the overloads without it are used.
        /// </summary>
        protected List<PersistFieldInfo> _info = null;
        private TaskFactory _tr = null;

        public ObservableCollection<T> Items { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Command LoadLastItemsCommand { get; set; }

        /// <summary>
        /// Forwarded to the store's full load, and when true the load's completion also calls
        /// LoadOpened.
        /// </summary>
        protected bool AnnoRegolato { get; set; } = false;
        protected int LastCreated { get; set; } = 0;

        public event EventHandler Loaded;
        /// <summary>
        /// Set false when a load starts and true only when that load's completion step runs.
        /// </summary>
        public bool LoadComplete { get; set; } = false;

        /// <summary>
        /// Being async void, callers cannot await it. If store initialisation throws, no
        /// subscription is made and no load starts; the exception is only sent as an "Error"
        /// message.
        /// </summary>
        public virtual async void InitAsync(bool start_load = false)
        {
            try
            {
                
                await DataStore.InitAsync(DataStoreName, _info);
                SubscribeAuto(SubscribeString);
                if (start_load)
                    LoadItemsCommand?.Execute(null);
            }
            catch(Exception ee)
            {
                MessagingCenter.Send(ee, "Error");
            }
        }

        public T GetItem(string id)
        {
            if (String.IsNullOrEmpty(id))
                return null;

            // Searches only the in-memory list; GetItemAsync asks the store instead.
            return Items.FirstOrDefault(o => o.Id == id);
        }

        /// <summary>
        /// Hook for subclasses: returning false makes the message handler stop before any operation
        /// is registered or the store is touched.
        /// </summary>
        protected virtual bool BeforeDataStore(T item, string operation)
        {
            return true;
        }

        public async Task<T> GetItemAsync(string id)
        {
            if (String.IsNullOrEmpty(id))
                return null;

            return await DataStore.GetItemAsync(id);
        }

        public ItemsViewModel()
        {
            _tr = new TaskFactory();
            Items = new ObservableCollection<T>();

            LoadItemsCommand = new Command(() => ExecuteLoadItemsCommand());
            LoadLastItemsCommand = new Command(() => ExecuteLoadLastItemsCommand());
        }

        /// <summary>
        /// Default gives an empty table; it is only consulted when _info is non-null.
        /// </summary>
        protected virtual Hashtable FillFields(T item, List<PersistFieldInfo> info)
        {
            return new Hashtable();
        }

        protected virtual void SubscribeAuto(string msgName)
        {
            MessagingCenter.Subscribe<T>(this, "Add" + msgName, async (item) =>
            {
                if (!BeforeDataStore(item, "Add"))
                    return;

                // The id returned here is stored on the item and closed by CompleteOperation only
                // after both follow-up messages are sent.
                item.IdOperazione=AppManager.RegisterOperation("ADD", item, this);
                
                await OperationAdd(item);

                MessagingCenter.Send(item, "PostAdd" + msgName);
                MessagingCenter.Send(item, "ModifyList" + msgName);

                AppManager.CompleteOperation(item.IdOperazione);                

            });

            MessagingCenter.Subscribe<T>(this, "Edit" + msgName, async (item) =>
            {
                // Only the Amministrativa Postazione may edit an item whose Archivied is
                // non-empty; others get an "Error" message and nothing else happens.
                if (!String.IsNullOrEmpty(item.Archivied) && AppManager.Postazione != TipoPostazione.Amministrativa)
                {
                    MessagingCenter.Send(new ArgumentException("Impossibile modificare un elemento archiviato"), "Error");
                    return;
                }
                if (!BeforeDataStore(item, "Edit"))
                    return;

                // The list's current copy, found by Id, is handed to RegisterOperation with the
                // new item; it is null if the item is not in the list.
                T vvv = Items.FirstOrDefault(o => o.Id == item.Id);
                
                item.IdOperazione = AppManager.RegisterOperation("EDIT", item, this,vvv);

                await OperationEdit(item);

                MessagingCenter.Send(item, "PostEdit" + msgName);
                MessagingCenter.Send(item, "ModifyList" + msgName);

                AppManager.CompleteOperation(item.IdOperazione);                
            });

            MessagingCenter.Subscribe<T>(this, "Delete" + msgName, async (item) =>
            {
                if (!String.IsNullOrEmpty(item.Archivied) && AppManager.Postazione != TipoPostazione.Amministrativa)
                {
                    MessagingCenter.Send(new ArgumentException("Impossibile eliminare un elemento archiviato"), "Error");
                    return;
                }
                if (!BeforeDataStore(item, "Delete"))
                    return;
                item.IdOperazione = AppManager.RegisterOperation("DELETE", item, this);

                await OperationDelete(item);

                MessagingCenter.Send(item, "PostDelete" + msgName);
                MessagingCenter.Send(item, "ModifyList" + msgName);

                AppManager.CompleteOperation(item.IdOperazione);                
            });


            // Replaces the whole list with the received one, building it by insertion so the
            // result is ordered by CompareTo.
            MessagingCenter.Subscribe<List<T>>(this, "RemoteReadCompleted" + DataStoreName, (lista) =>
             {
                 Items.Clear();

                 foreach (var item in lista)
                 {
                     var i = 0;
                     // Linear scan to the first element not less than the new one, so an item
                     // equal to existing ones goes before them: with keys [1,3,5] a new 3 lands at
                     // index 1. Each insert costs O(n), so a rebuild of n items is O(n²).
                     while (i < Items.Count && Items[i].CompareTo(item) < 0)
                         i++;

                     Items.Insert(i, item);
                 }
                 OnPropertyChanged("Items");

             });

        }

        protected virtual async Task OperationAdd(T item)
        {

            try
            {
                T _item = item;                

                if (_info != null)
                    await DataStore.AddItemAsync(_item, FillFields(item, _info));
                else
                    await DataStore.AddItemAsync(_item);


                // Same ordered insertion as the remote rebuild; it is reached only after the store
                // write has succeeded.
                var i = 0;
                while (i < Items.Count && Items[i].CompareTo(item) < 0)
                    i++;

                Items.Insert(i, item);


            }
            catch (Exception ee)
            {
                MessagingCenter.Send(ee, "Error");
            }
        }

        protected virtual async Task OperationEdit(T item)
        {
            // This check compares Postazione with <, relying on the enum's ordering; it also
            // covers callers that reach OperationEdit directly through EditItem or ReloadItem.
            if (!String.IsNullOrEmpty(item.Archivied) && AppManager.Postazione < TipoPostazione.Amministrativa)
            {
                MessagingCenter.Send(new ArgumentException("Impossibile modificare un elemento archiviato"), "Error");
                return;
            }
            try
            {
                T _item = item;

                if (_info != null)
                    await DataStore.UpdateItemAsync(_item, FillFields(item, _info));
                else
                    await DataStore.UpdateItemAsync(_item);



                // The edited item takes the old one's index rather than being re-sorted, so a
                // change to its sort key leaves it where it was; an item not already in the list
                // is not added.
                T e_item = Items.FirstOrDefault(arg => arg.Id == _item.Id);

                if (e_item != null)
                {
                    var index = Items.IndexOf(e_item);
                    Items.RemoveAt(index);
                    Items.Insert(index, _item);
                }
            }
            catch (Exception ee)
            {
                MessagingCenter.Send(ee, "Error");
            }
        }


        protected virtual async Task OperationDelete(T item)
        {
            if (!String.IsNullOrEmpty(item.Archivied) && AppManager.Postazione < TipoPostazione.Amministrativa)
            {
                MessagingCenter.Send(new ArgumentException("Impossibile eliminare un elemento archiviato"), "Error");
                return;
            }
            try
            {

                T _item = item;

                // If the store delete throws, the list is left unchanged and the exception goes
                // out as an "Error" message.
                await DataStore.DeleteItemAsync(_item.Id);

                T e_item = Items.Where(arg => arg.Id == _item.Id).FirstOrDefault();

                if (e_item != null)
                    Items.Remove(e_item);

            }
            catch (Exception ee)
            {
                MessagingCenter.Send(ee, "Error");
            }
        }

        public double PercentualeLoaded { get; set; }= 0;

        private double _numtocomplete = 0;

        public void LoadOpened()
        {
            if (DateTime.Today.Month > 3)
                return;


            try
            {
                var ids = new List<string>();
                foreach (var id in ids)
                {
                    var item = GetItem(id);
                    if (item != null)
                    {
                        var presente = Items.FirstOrDefault(arg => arg.Id == item.Id);
                        if (presente == null)
                            Items.Add(item);
                    }
                }
            }
            catch (Exception ee)
            {
                MessagingCenter.Send(ee, "Error");
            }

        }
        /// <summary>
        /// Marshals each add onto the main thread because the local load runs on a background task.
        /// </summary>
        protected virtual void CaricamentoNew(Item item)
        {
            Device.BeginInvokeOnMainThread(() => Items.Add((T)item));
        }

        protected virtual void Caricamento(Item item)
        {
            // In local mode, items with a null Id never enter the list; completion is handled by
            // the continuation in ExecuteLoadItemsCommand instead.
            if (!AppManager.IsRemote)
            {
                if (item.Id != null) CaricamentoNew(item);
            }
            else
            {
                {
                    // Remote loads end with a sentinel item whose Id is null and Text is
                    // "COMPLETED"; it runs the same finishing steps as the local continuation.
                    if (item.Id == null  && item.Text == "COMPLETED") 
                    {
                        LoadComplete = true;
                        IsBusy = false;
                        PercentualeLoaded = 1;
                        OnPropertyChanged("PercentualeLoaded");

                        if (AnnoRegolato)
                            LoadOpened();
                        // Remote items are appended in arrival order, so the list is sorted once
                        // at the end.
                        Sort();
                        MessagingCenter.Send(Items.ToList(), "Completed" + SubscribeString);
                       
                        Loaded?.Invoke(null, new EventArgs());
                    }
                    else if( item.Id == null && item.Text == "NUMLOAD")
                    {
                        // The "NUMLOAD" sentinel carries the expected item count in NumCode, used
                        // as the progress divisor.
                        _numtocomplete = item.NumCode;
                        PercentualeLoaded = 0;
                        OnPropertyChanged("PercentualeLoaded");
                    }
                    else
                    {
                        Items.Add((T)item);
                        // Division by a double gives a fraction, e.g. 250 items of 1000 gives
                        // 0.25; the property change is raised only on every 100th item to limit UI
                        // updates.
                        PercentualeLoaded = Items.Count / _numtocomplete;
                        if(Items.Count %100==0)
                            OnPropertyChanged("PercentualeLoaded");
                    }
                }
            }
        }

        /// <summary>
        /// Copies, sorts and re-adds all items; List.Sort is not stable, so items comparing equal
        /// may change relative order.
        /// </summary>
        protected virtual void Sort()
        {
            var ordinati = Items.ToList();
            ordinati.Sort((a, b) => a.CompareTo(b));
            Items.Clear();
            for (int i = 0; i < ordinati.Count(); i++)

                Items.Add(ordinati[i]);
        }

        /// <summary>
        /// Merge callback for the last-items load: a known Id is replaced in place, an unknown one
        /// is inserted in order, and the sentinel sends "LastLoaded" instead of "Completed" without
        /// touching progress.
        /// </summary>
        protected virtual void Aggiornamento(Item item)
        {
            if (item.Id == null  && item.Text == "COMPLETED")
            {
                LoadComplete = true;
                IsBusy = false;

                MessagingCenter.Send(Items.ToList(), "LastLoaded" + SubscribeString);
                Loaded?.Invoke(null, new EventArgs());
            }
            else
            {
                var it = Items.FirstOrDefault(arg => arg.Id == item.Id);
                if (it != null)
                {
                    var index = Items.IndexOf(it);
                    Items.RemoveAt(index);
                    Items.Insert(index, (T)item);
                }
                else
                {
                    var i = 0;
                    while (i < Items.Count && Items[i].CompareTo(item) < 0)
                        i++;

                    Items.Insert(i, (T)item);
                }

            }
        }

        /// <summary>
        /// Removal callback from the full load; an Id not in the list is ignored.
        /// </summary>
        protected virtual void Rimozione(Item item)
        {
            var it = Items.Where(arg => arg.Id == item.Id).FirstOrDefault();
            if (it != null)
                Items.Remove(it);

        }

        private void ExecuteLoadItemsCommand()
        {
            // Both guards return silently: no overlapping loads, and no load before InitAsync has
            // initialised the store.
            if (IsBusy)
                return;
             
            if(!DataStore.IsInit)
                return;

            IsBusy = true;
            LoadComplete = false;

            try
            {
                // Cleared first because the load callbacks only add.
                Items.Clear();

                // The remote call is not awaited; completion arrives as the "COMPLETED" sentinel
                // in Caricamento.
                if (AppManager.IsRemote)
                    DataStore.LoadAsyncItemsAsync(Caricamento, Rimozione, LoadDescending, AnnoRegolato, LastCreated);
                else
                {
                    // The continuation is scheduled on AppManager.UiContext and uses
                    // TaskContinuationOptions.None, so its finishing steps run whether the started
                    // task succeeded or faulted.
                    _tr.StartNew(() => DataStore.LoadAsyncItemsAsync(Caricamento, Rimozione, LoadDescending, AnnoRegolato, LastCreated)).ContinueWith(tt =>
                    {
                        LoadComplete = true;
                        IsBusy = false;
                        PercentualeLoaded = 1;
                        OnPropertyChanged("PercentualeLoaded");

                        if (AnnoRegolato)
                            LoadOpened();
                        Sort();
                        MessagingCenter.Send(Items.ToList(), "Completed" + SubscribeString);
                        Loaded?.Invoke(null, new EventArgs());

                    }, System.Threading.CancellationToken.None, TaskContinuationOptions.None,AppManager.UiContext);
                }
            }
            catch (Exception ee)
            {
                MessagingCenter.Send(ee, "Error");
            }
        }

        private void ExecuteLoadLastItemsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            LoadComplete = false;

            try
            {
                // With an empty list there is no LastSaved to start from, so a full load is done
                // instead, through the full load's own completion.
                if (Items.Count == 0)
                {
                    // IsBusy is reset first, otherwise the guard at the start of
                    // ExecuteLoadItemsCommand would return at once.
                    IsBusy = false;
                    ExecuteLoadItemsCommand();
                }
                else
                {
                    // Date truncates to midnight, so a latest save at 14:30 asks for everything
                    // since 00:00 that day; items already held come back again and Aggiornamento
                    // replaces them by Id.
                    var max = Items.Max(o => o.LastSaved);
                    DataStore.LoadLastItemsAsync(Aggiornamento, max.Date);
                }
            }
            catch (Exception ee)
            {
                MessagingCenter.Send(ee, "Error");
            }

        }

        /// <summary>
        /// These wrappers call the Operation methods directly, skipping BeforeDataStore, operation
        /// registration and the PostX/ModifyList messages; only EditItem can be awaited.
        /// </summary>
        public async void ReloadItem(Item item)
        {
            await OperationEdit((T)item);
        }

        public async Task EditItem(Item item)
        {
            await OperationEdit((T)item);
        }

        public async void RemoveItem(Item item)
        {
            await OperationDelete((T)item);
        }

        public async void AddItem(Item item)
        {
            await OperationAdd((T)item);
        }
        /// <summary>
        /// Copies through Serializzatore's BinaryClone; Allinea returns the same kind of copy
        /// unless overridden.
        /// </summary>
        public virtual T Duplica(T item)
        {
            return Serializzatore<T>.BinaryClone(item);
        }

        public virtual T Allinea(T item)
        {
            return Duplica(item);
        }
    }
}
