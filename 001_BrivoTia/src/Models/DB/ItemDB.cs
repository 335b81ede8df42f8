using SQLite;

namespace BrivoTia.Models.DB
{
    /// <summary>
    /// base class per persistere informazioni non inserite nelle persistUnit che devono essere tutte serializzabili
    /// </summary>
    public class ItemDB
    {
        /// <summary>
        /// SQLite assigns the key on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }
}
