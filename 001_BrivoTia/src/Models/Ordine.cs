/*
 * Wraps a WooCommerce order and its customer, holding the lots ordered as LottoOrdinato lines; the
 * displayed name, description, total and status are read from the wrapped order objects.
 */
using System.Collections.ObjectModel;
using WooCommerceNET.WooCommerce.v3;
using Newtonsoft.Json;

namespace BrivoTia.Models
{
    public class Ordine : Item
    {
        public Order WooOrder { get; set; }
        public Customer WooCliente { get; set; }
        public ObservableCollection<LottoOrdinato> Ordinati { get; set; } = new ObservableCollection<LottoOrdinato>();
        [JsonIgnore]
        public string Stato => WooOrder.status;
        [JsonIgnore]
        public override string Text { get => $"{WooCliente?.first_name} {WooCliente?.last_name}" ?? ""; set { } }
        [JsonIgnore]
        public override string Description { get => $"Ordine n° {WooOrder.number} del {WooOrder.date_created:d}"; set { } }
        [JsonIgnore]
        public string Dettaglio1 { get => $"Totale: {WooOrder.total:c}"; }
        [JsonIgnore]
        public string Dettaglio2 { get => $"Stato: '{Stato}'"; set { } }
    }
}
