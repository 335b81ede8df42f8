/*
 * One IVA summary row holding Codice, Percentuale, Imponibile and IVA, all set directly.
 */
namespace BrivoTia.Util
{
    public class RiepilogoIVA
    {
        public string Codice { get; set; }
        public decimal Percentuale { get; set; }
        public decimal Imponibile { get; set; }
        public decimal IVA { get; set; }
    }
}
