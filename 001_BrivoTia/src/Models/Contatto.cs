/*
 * Contact details record. Text maps to Nome, and Description shows phone and email joined by a
 * dash while discarding assigned values.
 */
namespace BrivoTia.Models
{
    public class Contatto : Item
    {
        public string Nome { get; set; }
        public string Email { get; set; }
        public string Pec { get; set; }
        public string Web { get; set; }
        public string Telefono { get; set; }
        public string Fax { get; set; }
        public string Cellulare { get; set; }
        public override string Text { get => Nome; set => Nome = value; }
        public override string Description { get=> $"{Telefono} - {Email}" ; set { } }
    }
}
