/*
 * SQLite row holding one brand string, keyed by ItemDB's Id.
 */
using SQLite;

namespace BrivoTia.Models.DB
{
    public class BrandDB : ItemDB
    {
        public string Brand { get; set; }
    }
}
