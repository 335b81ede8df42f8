/*
 * Configures the shared ItemsViewModel for e-commerce orders and declares which of their values
 * are persisted as fields. The constructor records five field descriptions in _info, and
 * FillFields adds a value under each of those names on top of the entries the base adds, so the
 * two lists must stay in step. Anno and Data come from the WooCommerce order's creation date, and
 * Cliente is stored as the customer id string.
 */
using BrivoTia.Persist;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using WooCommerceNET.WooCommerce.v3;

namespace BrivoTia.ViewModels
{
    public class OrdiniViewModel : ItemsViewModel<Models.Ordine>
    {
        public OrdiniViewModel ()
        {
            Title = "Ordini e-commerce";
            SubscribeString = "Ordine";
            DataStoreName = "uwp_ecom_ordini";
            LoadDescending = true;

            List<PersistFieldInfo> info = new List<PersistFieldInfo>();
            info.Add(new PersistFieldInfo { Name = "Anno", Tipo = typeof(int) });
            info.Add(new PersistFieldInfo { Name = "Cliente", Tipo = typeof(string) });
            info.Add(new PersistFieldInfo { Name = "Data", Tipo = typeof(DateTime) });
            info.Add(new PersistFieldInfo { Name = "Numero", Tipo = typeof(string) });
            info.Add(new PersistFieldInfo { Name = "Stato", Tipo = typeof(string) });
            _info = info;
        }

        protected override Hashtable FillFields(Models.Ordine item, List<PersistFieldInfo> info)
        {
            Hashtable res = base.FillFields(item, info);

            // Hashtable.Add throws if the base has already added one of these keys.
            // date_created.Value throws when the order has no creation date. A missing WooCliente
            // stores null for Cliente.
            res.Add("Anno", item.WooOrder.date_created.Value.Year);
            res.Add("Cliente", item.WooCliente?.id.ToString());
            res.Add("Data", item.WooOrder.date_created.Value);
            res.Add("Numero", item.WooOrder.number);
            res.Add("Stato", item.Stato);

            return res;
        }

        /// <summary>
        /// Both overrides only forward to the base implementation.
        /// </summary>
        protected override async Task OperationEdit(Models.Ordine item){
            await base.OperationEdit(item);
        }

        protected override async Task OperationDelete(Models.Ordine item)
        {
            await base.OperationDelete(item);
        }
    }
}
