/*
 * SQLite row holding a term and a ParentId, keyed by ItemDB's Id.
 */
using SQLite;

namespace BrivoTia.Models.DB
{
    public class TermItemDB : ItemDB
    {
        public string Term { get; set; }
        public int ParentId { get; set; }
    }
}
