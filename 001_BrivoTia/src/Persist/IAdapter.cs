/*
 * Defines a persistence backend that works on PersistUnit. Init takes a string, and the async
 * methods read one unit or a list (optionally filtered by a where clause), save, delete, or run a
 * special command.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace BrivoTia.Persist
{
    public interface IAdapter
    {
        void Init(string initstring);
        Task<object> ExecuteSpecialAsync(string command_string, PersistUnit pu);
        Task<PersistUnit> ReadAsync(PersistUnit pu);
        Task<PersistUnit> ReadAsync(Guid uid, string name);
        Task<List<PersistUnit>> ReadListAsync(PersistUnit pu);
        Task<List<PersistUnit>> ReadListAsync(PersistUnit pu, string whereclausole);
        Task<string> DeleteAsync(PersistUnit pu);
        Task<PersistUnit> SaveAsync(PersistUnit pu);
    }
}
