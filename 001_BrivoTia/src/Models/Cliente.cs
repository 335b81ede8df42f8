/*
 * Extends Fornitore with a list of shipping addresses, an unserialized new-record flag and a web
 * id that is set only inside the assembly.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace BrivoTia.Models
{
    public class Cliente : Fornitore
    {
        public Cliente():base()
        {
            
            IndirizziSpedizione = new ObservableCollection<IndirizzoSpedizione>();
        }
        public ObservableCollection<IndirizzoSpedizione> IndirizziSpedizione { get; set; }
        [JsonIgnore] public bool IsNuovo { get; internal set; }
        public int IdWeb { get; internal set; }
    }
}
