using System;
using System.Linq;
using System.Threading.Tasks;
using BrivoTia.Models;

namespace BrivoTia.ViewModels
{
    /// <summary>
    /// Lots received; a new lot's code continues from the highest one of its year.
    /// </summary>
    public class LottiViewModel : ItemsViewModel<Lotto>
    {
        public LottiViewModel ()
        {
            Title = "Lotti";
            SubscribeString = "Lotto";
            DataStoreName = "UWP_Lotti";
        }

        public Lotto GetLotto(string id)
        {
            return GetItem(id);
        }

        public Lotto GetBarcode(string barcode)
        {
            return Items.FirstOrDefault(o => o.BarCode == barcode);
        }

        /// <summary>
        /// A new Id, and as NumCode the next lot code of the year: like the internal numbers, the
        /// codes come from a store of their own for each year, whose service numbers them in turn.
        /// </summary>
        public async Task<Item> CreaNextId(int anno)
        {
            var idcreator = new MockDataStore<Item>();
            await idcreator.InitAsync($"UWP_{anno}_lotti", null);
            var item = new Item() { Id = Guid.NewGuid().ToString() };
            await idcreator.AddItemAsync(item);
            return item;
        }
    }
}
