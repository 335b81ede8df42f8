/*
 * Describes a named price list for a customer category, with its Categoria and the Stock entries
 * it lists.
 */
using System.Collections.Generic;

namespace BrivoTia.Models.Listino
{
    public class Listone : Item
    {
        public string Nome { get; set; }
        public string CategoriaCliente { get; set; }
        public Categoria Categoria { get; set; }
        public List<Stock> Stocks { get; set; }

        public Listone()
        {
        }
    }
}
