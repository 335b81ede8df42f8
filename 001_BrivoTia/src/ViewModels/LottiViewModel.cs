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
        /// A new Id, and as NumCode the next lot code of the year.
        /// </summary>
        public Task<Item> CreaNextId(int anno)
        {
            var ultimo = Items.Where(o => o.DataCreazione.Year == anno).Select(o => o.LottoCode).DefaultIfEmpty(0).Max();
            return Task.FromResult(new Item() { Id = Guid.NewGuid().ToString(), NumCode = ultimo + 1 });
        }
    }
}
