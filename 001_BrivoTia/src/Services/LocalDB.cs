/*
 * Wraps a SQLite async connection around a single table of T, where T is an ItemDB with a
 * parameterless constructor. The constructor opens the file and creates the table, blocking until
 * that finishes, so every later call can rely on the table existing. The other methods hand back
 * the connection's tasks without awaiting them. SaveItemAsync picks update or insert from the Id,
 * with 0 meaning the item was never stored.
 */
using BrivoTia.Models.DB;
using SQLite;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrivoTia.Services
{
    public class LocalDB<T> where T : ItemDB, new()
    {
        readonly SQLiteAsyncConnection _database;

        public LocalDB(string dbPath)
        {
            _database = new SQLiteAsyncConnection(dbPath);
            _database.CreateTableAsync<T>().Wait();
        }
        public Task<List<T>> GetItemsAsync()
        {
            return _database.Table<T>().ToListAsync();
        }


        public Task<T> GetItemAsync(int id)
        {
            return _database.Table<T>().Where(i => i.Id == id).FirstOrDefaultAsync();
        }


        public Task<int> SaveItemAsync(T item)
        {
            if (item.Id != 0)
            {
                return _database.UpdateAsync(item);
            }
            else
            {
                return _database.InsertAsync(item);
            }
        }


        public Task<int> DeleteItemAsync(T item)
        {
            return _database.DeleteAsync(item);
        }

        public Task<int> ClearAsync()
        {
            return _database.DeleteAllAsync<T>();
        }


        public Task<int> AddAllAsync(List<T> items)
        {
            return _database.InsertAllAsync(items, true);
        }
    }
}
