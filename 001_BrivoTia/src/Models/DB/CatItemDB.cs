/*
 * SQLite row holding one category string, keyed by ItemDB's Id.
 */
using SQLite;

namespace BrivoTia.Models.DB
{
    class CatItemDB : ItemDB
    {
        public string Category { get; set; }
    }
}
