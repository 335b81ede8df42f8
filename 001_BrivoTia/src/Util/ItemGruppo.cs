/*
 * An Item subclass that also holds a reference to one GruppoIVA.
 */
using BrivoTia.Models;

namespace BrivoTia.Util
{
    public class ItemGruppo : Item
    {
        public GruppoIVA GruppoIVA { get; set; }
    }
}
