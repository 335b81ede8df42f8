/*
 * Key and value setting record, with Text bound to Codice.
 */
namespace BrivoTia.Models
{
    public class Impostazione : Item
    {
        public string Valore { get; set; }
        public string Codice { get; set; }
        public override string Text { get => Codice; set => Codice = value; }
    }
}
