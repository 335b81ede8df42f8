/*
 * Holds fixed amounts that, when a DocumentoBase has one in Sostituto, replace the totals it would
 * otherwise compute from its lines.
 */
namespace BrivoTia.Models.Documenti
{
    public class DocSostituto
    {
        public string IdeFat { get; set; }
        public decimal Imponibile { get; set; }
        public decimal Cauzione { get; set; }
        public decimal IVA { get; set; }
        public decimal Ritenuta { get; set; }
        public decimal CostiAccessori { get; set; }
        public decimal Totale { get; set; }
    }
}
