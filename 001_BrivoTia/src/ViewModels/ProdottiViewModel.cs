/*
 * Configures the shared ItemsViewModel for products and keeps each product's WooCommerce data in
 * step with its local save. Adding rejects a Codice already present in Items, then sends the
 * product and its variations through AppManager.EditProduct, saves the brand, and stores the
 * product locally. Editing runs the same steps but saves the brand after the local store. Both
 * raise the static Saved event. Loaded products have their variations sorted by Comparatore, which
 * orders them by the position of an attribute option in Constants.Taglie.
 */
using BrivoTia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WooCommerceNET.WooCommerce.v3;

namespace BrivoTia.ViewModels
{
    public class ProdottiViewModel : ItemsViewModel<Models.Prodotto>
    {

        public ProdottiViewModel ()
        {
            // ordine is static, so each new instance replaces the list that Comparatore reads for
            // every instance.
            ordine = new List<string>(Constants.Taglie);
            Title = "Articoli";
            SubscribeString = "Prodotto";
            DataStoreName = "UWP_Prodotti";
        }

        public static event EventHandler Saved;

        protected override async Task OperationAdd(Models.Prodotto item)
        {
            // The duplicate check covers only the products already loaded into Items.
            Models.Prodotto esistente = Items.FirstOrDefault(o => o.Codice == item.Codice);
            if (esistente != null)
                throw new ArgumentException("Il codice articolo è già utilizzato!");

            (item.WooProduct, item.Variazioni) = await AppManager.EditProduct(item.WooProduct, item.Variazioni);
            await AppManager.SaveBrand(item);
            await base.OperationAdd(item);

            // Saved is raised with a null sender, so handlers cannot tell which instance saved the
            // product.
            Saved?.Invoke(null, new EventArgs()); 
        }

        protected override async Task OperationEdit(Models.Prodotto item)
        {
            (item.WooProduct, item.Variazioni) = await AppManager.EditProduct(item.WooProduct, item.Variazioni);
            await base.OperationEdit(item);
            await AppManager.SaveBrand(item);
            Saved?.Invoke(null, new EventArgs());
        }

        protected override async Task OperationDelete(Models.Prodotto item)
        {
            // The remote product is deleted before the local record, so a failure there leaves the
            // local record in place.
            await AppManager.DeleteProduct(item.WooProduct.id);
            await base.OperationDelete(item);
        }

        protected override void CaricamentoNew(Models.Item item)
        {
            // Variations are sorted in place before the base processes the item.
            if (item is Models.Prodotto oldP && oldP.Variazioni != null && oldP.Variazioni.Count > 0) {
                oldP.Variazioni.Sort(Comparatore);
            }
            base.CaricamentoNew(item);
        }


        private static List<string> ordine;


        /// <summary>
        /// Tries attribute ids 15, 2, 22 and 23 in turn, and compares the first id that both
        /// variations carry by the index of its option in ordine. An option missing from ordine
        /// gets index -1 and sorts first. For example, with ordine S, M, L, options L and S compare
        /// as 2 against 0, so S comes first. If no listed id is shared, the options of the first
        /// attributes are compared as strings. If either variation has no attributes, the
        /// descriptions are compared instead.
        /// </summary>
        public static int Comparatore(Variation a, Variation b) {
           if (a.attributes != null && a.attributes.Count > 0 && b.attributes != null && b.attributes.Count > 0)
            {
                VariationAttribute taglia1 = a.attributes.FirstOrDefault(o => o.id == 15);
                VariationAttribute taglia2 = b.attributes.FirstOrDefault(o => o.id == 15);
                if (taglia1 != null && taglia2 != null)
                {
                    return ordine.IndexOf(taglia1.option).CompareTo(ordine.IndexOf(taglia2.option));
                }
                else
                {
                    taglia1 = a.attributes.FirstOrDefault(o => o.id == 2);
                    taglia2 = b.attributes.FirstOrDefault(o => o.id == 2);

                    if (taglia1 != null && taglia2 != null)
                    {
                        return ordine.IndexOf(taglia1.option).CompareTo(ordine.IndexOf(taglia2.option));
                    }
                    else
                    {
                        taglia1 = a.attributes.FirstOrDefault(o => o.id == 22);
                        taglia2 = b.attributes.FirstOrDefault(o => o.id == 22);

                        if (taglia1 != null && taglia2 != null)
                        {
                            return ordine.IndexOf(taglia1.option).CompareTo(ordine.IndexOf(taglia2.option));
                        }
                        else
                        {
                            taglia1 = a.attributes.FirstOrDefault(o => o.id == 23);
                            taglia2 = b.attributes.FirstOrDefault(o => o.id == 23);

                            if (taglia1 != null && taglia2 != null)
                            {
                                return ordine.IndexOf(taglia1.option).CompareTo(ordine.IndexOf(taglia2.option));
                            }
                            else
                                return a.attributes[0].option.CompareTo(b.attributes[0].option);
                        }
                    }
                }
            }
            else
                return a.description.CompareTo(b.description);
        }
    }
}
