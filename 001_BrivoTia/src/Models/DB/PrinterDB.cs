/*
 * SQLite row storing a server IP string, keyed by ItemDB's Id.
 */
using Xamarin.Forms;


using SQLite;
using BrivoTia.Models.Documenti;

namespace BrivoTia.Models.DB
{
    public class PrinterDB : ItemDB
    {
        public string ServerIP { get; set; }
    }
}
