/*
 * Carries a stock item's price-list settings. Stock reads and writes its three prices, flags and
 * message through these properties.
 */
namespace BrivoTia.Models.Listino
{
    public class InfoListino
    {
        public bool AttivoListino { get; set; }
        public bool InEvidenza { get; set; }
        public string IdCategoria { get; set; }
        public string Messaggio { get; set; }
        public decimal PrezzoA { get; set; }
        public decimal PrezzoB { get; set; }
        public decimal PrezzoC { get; set; }
    }
}
