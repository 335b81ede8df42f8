/*
 * Static hub shared by the whole app. It holds the view models created in Init. It holds the shop
 * catalogue (categories, attributes, terms, brands), kept in memory and cached in the local
 * database. It also has helpers that call the WooCommerce REST API and the WordPress API. Init
 * starts Init_WC without awaiting it; Init_WC first loads the cached catalogue from the local DB,
 * then refreshes it from the shop, rebuilds the category tree and writes the fresh copy back. A
 * one-minute timer drives stock sync through the Magazzino view model. A nesting counter plus
 * MessagingCenter subscriptions groups view-model operations so an "Error" or "Rollback" message
 * can undo them together.
 */
using BrivoTia.Models;
using BrivoTia.Models.DB;
using BrivoTia.Persist;
using BrivoTia.Services;
using BrivoTia.Util;
using BrivoTia.ViewModels;
using Plugin.FilePicker.Abstractions;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using WooCommerceNET;
using System.Linq;
using System.Collections.Generic;
using WooCommerceNET.WooCommerce.v3;
using Newtonsoft.Json.Linq;
using System.Text.Json;
using WordPressPCL;
using WordPressPCL.Models;
using System.IO;
using System.Text.RegularExpressions;
using MailKit.Net.Smtp;
using MimeKit;
using System.Collections.ObjectModel;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrivoTia
{
    /// <summary>
    /// All members are static, so every field and list here is one copy shared by all callers and
    /// by the timer thread.
    /// </summary>
    public static class AppManager
    {
        /// <summary>
        /// EditProduct uses this to split a product's attributes into those that generate
        /// variations and those that stay plain. An attribute without an id is checked as 0, which
        /// is not in the set.
        /// </summary>
        internal static bool IsVariation(int value)
        {
            return _variations.Contains(value);
        }
        public static DateTime DataIniEsterni = new DateTime(2020, 1, 28);
        /// <summary>
        /// Shared client pair; each WooCommerce helper below builds a new RestAPI and WCObject and
        /// stores them here before its calls instead of reusing the previous ones.
        /// </summary>
        private static RestAPI rest = null;
        private static WCObject wc = null;
        /// <summary>
        /// Attribute ids treated as variation-generating; an attribute whose id is not listed never
        /// produces variations in EditProduct.
        /// </summary>
        private static int[] _variations = new int[] { 2, 3, 15, 17, 21, 22, 23, 24, 25, 26 };
        /// <summary>
        /// Route segment of the WordPress REST endpoint that Init_WC reads brands from (wp/v2/
        /// followed by this value).
        /// </summary>
        public static string BRAND_KEYWORD = "product_brand";
        /// <summary>
        /// These four collections are first created and filled from the local DB by
        /// ReadFromLocalDB, then refreshed by Init_WC. Init_WC calls Clear on AllCategory and
        /// AllBrand, so those lists must already exist when it reaches that point.
        /// </summary>
        public static List<ProductAttribute> AllAttributes { get; set; }
        public static List<ProductCategory> AllCategory { get; set; }
        /// <summary>
        /// Terms of each attribute, keyed by the attribute id.
        /// </summary>
        public static Dictionary<int, List<ProductAttributeTerm>> AllTerms { get; set; }
        public static List<Brand> AllBrand { get; set; }
        /// <summary>
        /// Returns its input unchanged; handed to RestAPI as a JSON filter so text passes through
        /// as received.
        /// </summary>
        private static string trimstr(string json)
        {
            return json;
        }

        // Data cache 

        static IEnumerable<MediaItem> _images = null;
        /// <summary>
        /// Returns the cached media list when it is less than ten minutes old, otherwise fetches
        /// the whole library again with an unauthenticated client and restamps _lastread. Example:
        /// fetched at minute 0, a call at minute 9 returns the cache and one at minute 11 fetches
        /// again.
        /// </summary>
        internal static async Task<IEnumerable<MediaItem>> GetAllMedia()
        {
            // The && short-circuits, so _lastread.Value is only read once _images is set, and both
            // are set in the same call.
            if (_images != null && _lastread.Value >= DateTime.Now.AddMinutes(-10))
                return _images;
            var _client = new WordPressClient(WebService);

            _images = await _client.Media.GetAll(false,false);
                    
            _lastread = DateTime.Now;
            return _images;
            
        }
        /// <summary>
        /// Uploads a picked file to the WordPress media library. It requests a JWT with the WP
        /// credentials, checks the token, then streams the file under its own name. Returns the
        /// created item, or null when the token is not valid or any step throws. Exceptions are
        /// sent on the "Error" channel instead of reaching the caller.
        /// </summary>
        internal static async Task<MediaItem> AddMedia(FileData file)
        {
            try
            {
                WordPressClient _client = new WordPressClient(WebService);
                _client.AuthMethod = AuthMethod.JWT;

                await _client.RequestJWToken(WP_User, WP_Password);
                var isValidToken = await _client.IsValidJWToken();
                if (isValidToken)
                {
                    // The stream is disposed once Create finishes, also when it throws.
                    using (Stream s = file.GetStream())
                    {
                        return await _client.Media.Create(s, file.FileName);
                    }
                }

            }
            catch (Exception ee)
            {
                Xamarin.Forms.MessagingCenter.Send<Exception>(ee, "Error");
            }
            return null;
        }
        /// <summary>
        /// Same upload flow, but the content is downloaded from a URL and named after the text
        /// after its last '/'. Example: "a/b/c.jpg" gives "c.jpg". A link with no '/' returns null
        /// before any network call, and a link ending in '/' yields an empty name.
        /// </summary>
        internal static async Task<MediaItem> AddMedia(string link)
        {
            try
            {
                int ino = link.LastIndexOf('/');
                if (ino < 0)
                    return null;
                string filename = link.Substring(ino + 1, link.Length - ino - 1);

                using HttpClient http = new HttpClient();

                WordPressClient _client = new WordPressClient(WebService);
                _client.AuthMethod = AuthMethod.JWT;
                await _client.RequestJWToken(WP_User, WP_Password);
                var isValidToken = await _client.IsValidJWToken();
                if (isValidToken)
                {
                    using (var s = await http.GetStreamAsync(link))
                    {
                        return await _client.Media.Create(s, filename);
                    }
                }

            }
            catch (Exception ee)
            {
                Xamarin.Forms.MessagingCenter.Send<Exception>(ee, "Error");
            }
            return null;
        }

        /// <summary>
        /// Time of the last media fetch; null until GetAllMedia first fetches.
        /// </summary>
        private static DateTime? _lastread = null;

        /// <summary>
        /// Host handed to PrimaryAdapter.Init in Init; the environment variable, when set, replaces
        /// the built-in value.
        /// </summary>
        public static string API_Server => Environment.GetEnvironmentVariable("BRIVOTIA_API_SERVER") ?? "api.backend.example";
        public static string API_Key => "YOUR_API_USER";
        public static string API_User => "YOUR_API_USER";
        public static string API_Password => "YOUR_API_PASSWORD";
        public static string API_WC => "YOUR_API_PASSWORD";

        public static string API_Secret => "YOUR_WOO_CONSUMER_SECRET";
        public static string API_Woo => "YOUR_WOO_CONSUMER_KEY";
        public static string WP_User => "YOUR_WP_USER";
        public static string WP_Password => "YOUR_WP_PASSWORD";
        public static uint API_Port => 53306;

        /// <summary>
        /// Assigned in Init from DependencyService after its Init has been called with API_Server.
        /// </summary>
        public static IAdapter PrimaryAdapter;

        public static IAdapter RestAdapter;

        /// <summary>
        /// These view models are created in Init and are null before it runs. Code here reads
        /// several of them: SetMago reads Prodotti, AggiornaListaOrdini reads Ordini, the timer
        /// reads Magazzino, and the printer and mail settings read Impostazioni.
        /// </summary>
        public static FornitoreViewModel Fornitori;
        public static ClientiViewModel Clienti;
        public static ProdottiViewModel Prodotti;
        public static ArriviViewModel Arrivi;
        public static VettoriViewModel Vettori;
        public static MagazzinoViewModel Magazzino;
        public static CategorieViewModel Categorie;
        public static OrdiniViewModel Ordini;
        public static IVAViewModel CodiciIVA;
        public static ImpostazioniViewModel Impostazioni;

        public static DocUscitaViewModel DDTUscita;

        /// <summary>
        /// Read from Impostazioni on every access, so it follows the current setting, and the
        /// access throws a NullReferenceException while Impostazioni is still null.
        /// </summary>
        public static string PRINTER_IP { get => Impostazioni.GetImpostazione<string>("PRINTER_IP"); }
        public static int PRINTER_LEN { get => Impostazioni.GetImpostazione<int>("PRINTER_LEN"); }


        public static LottiViewModel Lotti { get; set; }
        public static Pesata Pesata { get; set; }

        /// <summary>
        /// Constant: every read returns the administrative station.
        /// </summary>
        public static TipoPostazione Postazione { get => TipoPostazione.Amministrativa; }

        private static bool _lettopostazione = false;
        private static int _postazione;

        /// <summary>
        /// Set first thing in Init; Init, the transaction methods and RegisterOperation log through
        /// it, so they need Init to have run.
        /// </summary>
        public static ILogger Logger { get; set; }

        public static TaskScheduler UiContext { get; internal set; }
        public static bool IsRemote { get; internal set; }


        /// <summary>
        /// Base of the WordPress REST API, used for the WordPress clients and for the custom brand
        /// route in SaveBrand; the environment variable replaces the default when set.
        /// </summary>
        public static string WebService => Environment.GetEnvironmentVariable("BRIVOTIA_WEBSERVICE") ?? "https://shop.example/wp-json/";
        /// <summary>
        /// Base of the WooCommerce v3 API for every RestAPI built in this class.
        /// </summary>
        public static string WooService => Environment.GetEnvironmentVariable("BRIVOTIA_WOOSERVICE") ?? "https://shop.example/wp-json/wc/v3/";

        // Metodi di gestione comuni ha episodi sulla piattaforma codice  o sul ecommerce


        // Rimuove prodotto sul ecommerce
        internal static async Task DeleteProduct(int? id)
        {
            // Deletes with force set to false. If id is null, id.Value throws and the exception
            // lands in the catch like any API failure.
            try
            {
                rest = new RestAPI(WooService, API_Woo, API_Secret, false);
                wc = new WCObject(rest);
                await wc.Product.Delete(id.Value, false);
            }
            catch (Exception ee)
            {
                // A failure whose message contains this text is not reported; every other failure
                // is sent on the "Error" channel.
                if (!ee.Message.Contains("_rest_already_terashed"))
                    MessagingCenter.Send<Exception>(ee, "Error");
            }
        }

        // Salva   il  brand ( gestito da endpoint personalizzato )
        internal static async Task SaveBrand(Prodotto item)
        {
            // Nothing is sent when the product has no brand or the brand has no name.
            if (item.Brand == null || string.IsNullOrEmpty(item.Brand.Name))
                return;
            // A JWT is requested and checked first, and the brand call below runs only when the
            // token is valid.
            HttpClient http = new HttpClient();
            WordPressClient _client = new WordPressClient(WebService);
            _client.AuthMethod = AuthMethod.JWT;
            await _client.RequestJWToken(WP_User, WP_Password);
            var isValidToken = await _client.IsValidJWToken();
            // With no braces, this if governs only the using block that follows.
            if (isValidToken)

                using (HttpClient ht = new HttpClient())
                {
                    HttpContent content = new StringContent("", Encoding.UTF8, "application/json");
                    // Product id and brand name go in the query string, the name escaped with
                    // Uri.EscapeDataString so spaces or '&' keep the query intact; for example "A
                    // & B" is sent as A%20%26%20B. The body is an empty JSON string.
                    HttpResponseMessage risposta = await ht.PostAsync(WebService + $"shop-tools/v1/assegna-brand?product_id={item.WooProduct.id}&brand={Uri.EscapeDataString(item.Brand.Name)}", content);
                    // A failed status is only written to the console; the method neither throws
                    // nor notifies the UI.
                    if (!risposta.IsSuccessStatusCode)
                    {
                        // ERRORE
                        var errore = await risposta.Content.ReadAsStringAsync();
                        Console.WriteLine(errore);
                    }
                }



        }

        // Imposta le scorte del prodotto
        internal static async Task SetStock(int id, int quanto, int var_id = 0)
        {


            // Sets an absolute stock level. It reads the current quantity (a missing value counts
            // as 0) and writes only when it differs, sending the number as a string. With var_id >
            // 0 the variation var_id of product id is changed, otherwise the product itself.
            // Example: stock 5 and quanto 5 makes no write; stock missing and quanto 0 makes none
            // either.
            rest = new RestAPI(WooService, API_Woo, API_Secret, false, null, trimstr);
            wc = new WCObject(rest);

            if (var_id > 0)
            {
                var variante = await wc.Product.Variations.Get(var_id, id);
                int valo = variante.stock_quantity.GetValueOrDefault();
                if (valo != quanto) await wc.Product.Variations.UpdateWithNull(var_id, id, new { stock_quantity = quanto.ToString() });
            }
            else
            {
                var prodo = await wc.Product.Get(id);
                int valo = prodo.stock_quantity.GetValueOrDefault();
                if (valo != quanto) await wc.Product.UpdateWithNull(id, new { stock_quantity = quanto.ToString() });
            }
        }

        /// <summary>
        /// Turns stock management off and sets backorders to "no": on each variation of variable
        /// products and on the product itself otherwise, for every product in Prodotti.Items.
        /// contatore counts finished products, so after a failure the console shows how many were
        /// done before the one that threw; the loop stops there.
        /// </summary>
        internal static async Task SetMago()
        {
            rest = new RestAPI(WooService, API_Woo, API_Secret, false, null, trimstr);
            wc = new WCObject(rest);
            var contatore = 0;
            try
            {
                foreach (var prodotto in Prodotti.Items)
                {
                    if (prodotto.WooProduct.type == "variable")
                    {
                        foreach (var variante in prodotto.Variazioni)
                        {
                            await wc.Product.Variations.UpdateWithNull(variante.id.Value, prodotto.WooProduct.id.Value, new { manage_stock = false, backorders = "no" });
                        }
                    }
                    else
                    {
                        {
                            await wc.Product.UpdateWithNull(prodotto.WooProduct.id.Value, new { manage_stock = false, backorders = "no" });
                        }
                    }
                    contatore++;

                }
            }
            catch (Exception ee)
            {
                Console.WriteLine(contatore);
            }

        }
        // Cambia le scorte del prodotto
        internal static async Task ChangeStock(int id, int quanto, int var_id = 0)
        {

            // Adds a signed delta to the current stock instead of setting it, clamped at zero.
            // Example: stock 3 with quanto -5 gives -2 and stores 0; missing stock with quanto 4
            // stores 4. var_id selects a variation exactly as in SetStock.
            rest = new RestAPI(WooService, API_Woo, API_Secret, false, null, trimstr);
            wc = new WCObject(rest);

            if (var_id > 0)
            {
                var variante = await wc.Product.Variations.Get(var_id, id);
                int valo = variante.stock_quantity.GetValueOrDefault();
                valo += quanto;
                if (valo < 0)
                    valo = 0;
                await wc.Product.Variations.UpdateWithNull(var_id, id, new { stock_quantity = valo.ToString() });
            }
            else
            {
                var prodo = await wc.Product.Get(id);
                int valo = prodo.stock_quantity.GetValueOrDefault();
                valo += quanto;
                if (valo < 0)
                    valo = 0;
                await wc.Product.UpdateWithNull(id, new { stock_quantity = valo.ToString() });
            }
        }

        // Aggiorna / modifica prodotto  e recupera un suo clone
        public static async Task<(Product Prodotto, List<Variation> Clone)> EditProduct(Product woopro, List<Variation> woovar = null)
        {

            // Stays null on the simple-product path, so callers get no variation list for simple
            // products.
            List<Variation> variazioni = null;

            try
            {
                rest = new RestAPI(WooService, API_Woo, API_Secret, false, null, trimstr);
                wc = new WCObject(rest);
                // Stock is always managed; backorders_allowed true maps to "notify", and false or
                // null maps to "no".
                woopro.manage_stock = true;
                if (woopro.backorders_allowed == true)
                    woopro.backorders = "notify";
                else
                    woopro.backorders = "no";


                // Splits the attributes by id: those in the variation set will generate variations
                // and the rest stay plain attributes.
                var varzones = woopro.attributes.Where(o => AppManager.IsVariation(o.id.GetValueOrDefault()))
                    .ToList();
                var attri_go = woopro.attributes
                   .Where(o => !AppManager.IsVariation(o.id.GetValueOrDefault()))
                   .ToList();



                // Without variation attributes the product is saved as simple. It is added when
                // its id is null or 0, otherwise updated, and the shop's returned copy is passed
                // back.
                if (varzones.Count == 0)
                {
                    woopro.type = "simple";

                    if (woopro.id == null || woopro.id == 0)
                        woopro = await wc.Product.Add(woopro);
                    else
                        woopro = await wc.Product.Update(woopro.id.Value, woopro);

                    return (woopro, variazioni);

                }
                else
                {
                    // Sistema gli attributi per le varainti
                    foreach (var attributo in attri_go)
                        attributo.variation = false;
                    woopro.type = "variable";

                    // Builds the cartesian product of the variation attributes' options, one list
                    // per future variation. Example: colour {red, blue} gives [red], [blue];
                    // adding size {S, M, L} gives six lists [red,S], [red,M], [red,L], [blue,S],
                    // [blue,M], [blue,L].
                    var combinazioni = new List<List<VariationAttribute>>();
                    foreach (var att in varzones)
                    {
                        // Sistema gli attributi per le varainti
                        att.variation = true;
                        if (combinazioni.Count == 0)
                        {
                            foreach (var opzione in att.options)
                            {
                                var combinazione = new List<VariationAttribute>();
                                combinazione.Add(new VariationAttribute() { name = att.name, option = opzione, id = att.id });
                                combinazioni.Add(combinazione);
                            }
                        }
                        else
                        {
                            // Each later attribute replaces the list with every earlier prefix
                            // extended by each of its options.
                            var precedenti = combinazioni;
                            combinazioni = new List<List<VariationAttribute>>();
                            foreach (var prefisso in precedenti)
                            {
                                foreach (var opzione in att.options)
                                {
                                    // Each combination gets its own copy of the prefix; appending
                                    // to prefisso directly would make the combinations share one list.
                                    var combinazione = new List<VariationAttribute>(prefisso);
                                    combinazione.Add(new VariationAttribute() { name = att.name, option = opzione, id = att.id });
                                    combinazioni.Add(combinazione);
                                }
                            }
                        }
                    }
                    // Each plain attribute is attached to every variation as one entry, its
                    // options turned into a single option value by StringExtensions.Lista.
                    var attrivar = new List<VariationAttribute>();
                    foreach (var attributo in attri_go)
                    {
                        attrivar.Add(new VariationAttribute()
                        {
                            id = attributo.id,
                            name = attributo.name,
                            option = StringExtensions.Lista(attributo.options)
                        });
                    }

                    var varias = new List<Variation>();

                    // A new product is added first so it has an id for the variation calls. Its
                    // prices are copied back from the local object, so new variations below start
                    // from the prices entered locally. An existing product instead loads its
                    // current shop variations into varias, which are candidates for reuse and, if
                    // left over, deletion.
                    if (woopro.id == null || woopro.id == 0)
                    {

                        var locale = woopro;
                        woopro = await wc.Product.Add(woopro);
                        woopro.regular_price = locale.regular_price;
                        woopro.sale_price = locale.sale_price;
                    }
                    else
                        varias = await wc.Product.Variations.GetAll(woopro.id);
                    variazioni = new List<Variation>();
                    // The product's variation id list is rebuilt from the ids saved in the loop
                    // below.
                    woopro.variations = new List<int>();

                    foreach (var combinazione in combinazioni)
                    {
                        // faccio desc
                        string descrizione = "";
                        foreach (var attributo in combinazione)
                            descrizione += attributo.name + ":" + attributo.option + " ";

                        var attributi = new List<VariationAttribute>();
                        attributi.AddRange(attrivar);
                        attributi.AddRange(combinazione);
                        // woovar may be null; an empty list makes every combination count as new.
                        if (woovar == null)
                            woovar = new List<Variation>();


                        // If woovar holds a variation for this combination and the shop still has
                        // it, the shop copy is updated with the local sku, prices, image,
                        // backorder rule and full attribute set. If the shop no longer has it, the
                        // local one is added again with its id cleared, so the shop assigns a new
                        // id.
                        var esiste = woovar.Find(o => o.description.Strip() == descrizione);
                        if (esiste != null)
                        {
                            var variazione = varias.FirstOrDefault(o => o.id == esiste.id);
                            if (variazione != null)
                            {
                                variazione.sku = esiste.sku;
                                variazione.sale_price = esiste.sale_price;
                                variazione.regular_price = esiste.regular_price;
                                variazione.image = esiste.image;
                                variazione.backorders_allowed = woopro.backorders_allowed;
                                if (variazione.backorders_allowed == true)
                                    variazione.backorders = "notify";
                                else
                                    variazione.backorders = "no";
                                variazione.attributes = attributi;
                                var vr = await wc.Product.Variations.Update(esiste.id.Value, variazione, woopro.id.Value);
                            }
                            else
                            {
                                esiste.id = null;
                                variazione = await wc.Product.Variations.Add(esiste, woopro.id.Value);
                            }
                            woopro.variations.Add(variazione.id.Value);
                            variazioni.Add(variazione);
                        }
                        else
                        {
                            // A combination with no earlier variation is added with the product's
                            // prices, managed stock and the combination's description as its key.
                            var nuova = new Variation()
                            {
                                regular_price = woopro.regular_price,
                                sale_price = woopro.sale_price,
                                attributes = attributi,
                                manage_stock = true,
                                backorders_allowed = woopro.backorders_allowed,
                                backorders = woopro.backorders,
                                description = descrizione
                            };
                            if (nuova.backorders_allowed == true)
                                nuova.backorders = "notify";
                            else
                                nuova.backorders = "no";
                            var vr = await wc.Product.Variations.Add(nuova, woopro.id.Value);
                            // sku and image are cleared and a missing sale price is filled with
                            // the regular price on the copy returned to the caller; these changes
                            // are not sent to the shop.
                            vr.sku = null;
                            vr.image = null;
                            if (!vr.sale_price.HasValue)
                                vr.sale_price = vr.regular_price;
                            woopro.variations.Add(vr.id.Value);
                            variazioni.Add(vr);
                        }
                        // Shop variations with this description are removed from varias, so after
                        // the loop varias holds only variations matching no current combination.
                        varias.RemoveAll(o => o.description.Strip() == descrizione);
                    }

                    // Deletes those leftovers with force set to false before the final product
                    // update.
                    foreach (var residua in varias)
                        await wc.Product.Variations.Delete(residua.id.Value, woopro.id.Value, false);

                    // The final update saves the type, the attribute flags and the new variation
                    // id list on the product.
                    var result = await wc.Product.Update(woopro.id.Value, woopro);
                    return (result, variazioni);
                }
            }
            catch (Exception ee) when (ee.HResult == -2146233076)
            {
                // For exceptions with that HResult, the product is reread from the shop and only
                // descriptions, name, variation ids, categories and attributes are copied over
                // before updating. Prices, stock settings and type stay as the shop has them.
                var prodotto = await wc.Product.Get(woopro.id.Value);
                prodotto.description = woopro.description;
                prodotto.short_description = woopro.short_description;
                prodotto.name = woopro.name;
                prodotto.variations = woopro.variations;
                prodotto.categories = woopro.categories;
                prodotto.attributes = woopro.attributes;
                var result = await wc.Product.Update(woopro.id.Value, prodotto);
                return (result, variazioni);
            }
            catch (Exception ee)
            {
                // Other failures are sent on the "Error" channel, and the product and woovar are
                // returned as they stand at that point.
                MessagingCenter.Send<Exception>(ee, "Error");
            }
            return (woopro, woovar);

        }

        // Aggiorna gli ordini E-commerce
        public static async Task<bool> AggiornaListaOrdini()
        {
            // Polls orders in "processing" status and merges them into Ordini by WooCommerce id.
            // An unknown order becomes a new Ordine with a fresh Guid; a known one is replaced
            // only when its date_modified changed. One page is read, so at most 100 orders per
            // call. The customer is fetched only for a non-zero customer_id, so guest orders have
            // none. Changes reach the view model as "AddOrdine" or "EditOrdine" messages on the
            // main thread, not by direct calls.
            try
            {
                rest = new RestAPI(WooService, API_Woo, API_Secret, false);
                wc = new WCObject(rest);
                var parms = new Dictionary<string, string>();
                parms.Add("status", "processing");
                // The shop hands out ten orders a page unless asked for more; 100 is its most.
                parms.Add("per_page", "100");
                var ordini = await wc.Order.GetAll(parms);
                foreach (var ordine in ordini)
                {
                    var esistente = Ordini.Items.FirstOrDefault(o => o.WooOrder.id == ordine.id);
                    if (esistente == null)
                    {
                        esistente = new Ordine() { Id = Guid.NewGuid().ToString(), WooOrder = ordine };
                        if (ordine.customer_id.HasValue && ordine.customer_id.Value != 0)
                        {
                            esistente.WooCliente = await wc.Customer.Get(ordine.customer_id.Value);
                        }
                        Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(esistente, "AddOrdine"));
                    }
                    else
                    {
                        // Solo se è cambiato!
                        if (esistente.WooOrder.date_modified != ordine.date_modified)
                        {
                            if (ordine.customer_id.HasValue && ordine.customer_id.Value != 0)
                            {
                                esistente.WooCliente = await wc.Customer.Get(ordine.customer_id.Value);
                            }
                            esistente.WooOrder = ordine;
                            Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(esistente, "EditOrdine"));
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                // Failures are wrapped in an exception with an Italian message and sent on the
                // main thread.
                var errore = new Exception("Errore durante l'aggiornamento degli ordini E-commerce", ee);
                Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(errore, "Error"));
            }

            // Returns true in every case, including after a failure, so the result does not tell
            // whether the refresh worked.
            return true;
        }



        /// <summary>
        /// Loads the catalogue cached in the local DB first, so the lists and the tree are usable
        /// before the network answers. It then refreshes them from the shop and saves the new copy
        /// with SaveFromNet. Any failure is only written to the console, and whatever was loaded so
        /// far stays in place.
        /// </summary>
        public static async Task Init_WC()
        {
            rest = new RestAPI(WooService, API_Woo, API_Secret, false);
            wc = new WCObject(rest);
            var _client = new WordPressClient(WebService);
            try
            {
                await ReadFromLocalDB();

                // Connessione ecommerce
                int jj = 100;
                int i = 1;
                var categorie = new List<ProductCategory>();
                while (jj >= 100)
                {
                    var pagina = await wc.Category.GetAll(new Dictionary<string, string>() { { "per_page", "100" }, { "page", i.ToString() } });
                    jj = pagina.Count;
                    i++;
                    categorie.AddRange(pagina);
                }
                // The same list instance is cleared and refilled instead of replaced.
                AllCategory.Clear();
                AllCategory.AddRange(categorie);
                // Attributes, and the terms of each attribute, are read as a single page of up to
                // 100 each.
                AllAttributes = await wc.Attribute.GetAll(new Dictionary<string, string>() { { "per_page", "100" } });


                var terminiAttributi = new Dictionary<int, List<ProductAttributeTerm>>();
                foreach (var att in AllAttributes)
                {
                    var termini = await wc.Attribute.Terms.GetAll(att.id, new Dictionary<string, string>() { { "per_page", "100" } });
                    terminiAttributi.Add(att.id.Value, termini);
                }

                AllTerms = terminiAttributi;
                // The tree is rebuilt now that AllCategory holds the shop's categories instead of
                // the cached ones.
                BindTreeCategories();
                // cetto per brand
                var brands = await _client.CustomRequest.Get<List<JObject>>("wp/v2/" + AppManager.BRAND_KEYWORD + "?per_page=100");
                AllBrand.Clear();
                foreach (var brand in brands)
                {
                    AllBrand.Add(new Brand() { Name = brand.Value<string>("name"), Id = brand.Value<int>("id") });
                }

                // SaveFromNet is async void, so it is not awaited and its exceptions do not reach
                // this catch.
                SaveFromNet();
            }
            catch (Exception ee)
            {
                Console.WriteLine(ee.Message);
            }

        }

        /// <summary>
        /// Root nodes of the category tree, exposed through CategorieTree.
        /// </summary>
        private static ObservableCollection<ItemTreeNode<ProductCategory>> _categorie = new ObservableCollection<ItemTreeNode<ProductCategory>>();

        /// <summary>
        /// Flat list of every node created, roots and children alike, so any node can be found by
        /// category id.
        /// </summary>
        private static List<ItemTreeNode<ProductCategory>> _gamma = new List<ItemTreeNode<ProductCategory>>();
        public static ObservableCollection<ItemTreeNode<ProductCategory>> CategorieTree { get => _categorie; }
        /// <summary>
        /// Rebuilds the tree from AllCategory in one pass. A child whose parent has no node yet
        /// creates that node; the new parent node becomes a root only if its own parent is 0. A
        /// category whose parent id is absent from AllCategory is skipped. Example: child 5 (parent
        /// 2) listed before 2 (parent 0) creates node 2 as a root and joins it; when 2 comes up
        /// later, its node is found and not added again.
        /// </summary>
        private static void BindTreeCategories()
        {
            _categorie.Clear();
            _gamma.Clear();
            foreach (var categoria in AllCategory)
            {
                if (categoria.parent > 0)
                {
                    var padre = _gamma.Find(o => o.Item.id == categoria.parent);
                    if (padre == null)
                    {
                        var categoriaPadre = AllCategory.Find(o => o.id == categoria.parent);
                        if (categoriaPadre == null)
                            continue;
                        padre = new ItemTreeNode<ProductCategory>(categoriaPadre);
                        _gamma.Add(padre);
                        if (padre.Item.parent == 0)
                            _categorie.Add(padre);
                    }

                    var nodo = _gamma.Find(o => o.Item.id == categoria.id);

                    if (nodo == null)
                    {
                        nodo = new ItemTreeNode<ProductCategory>(categoria);
                        _gamma.Add(nodo);
                    }
                    padre.SubItems.Add(nodo);
                }
                else
                {


                    var nodo = _gamma.Find(o => o.Item.id == categoria.id);

                    if (nodo == null)
                    {
                        nodo = new ItemTreeNode<ProductCategory>(categoria);
                        _gamma.Add(nodo);
                        _categorie.Add(nodo);
                    }

                }


            }
        }

        /// <summary>
        /// Kept in Xamarin.Essentials Preferences under SLIDING_NAV, so the value persists across
        /// restarts; false until first set.
        /// </summary>
        public static bool IsSlidingMenu
        {
            internal set
            {
                Preferences.Set("SLIDING_NAV", value);
            }
            get
            {
                return Preferences.Get("SLIDING_NAV", false);
            }
        }

        // Ottiene il nodo di una categoria
        internal static ItemTreeNode<ProductCategory> getCategoriaNode(int? id)
        {
            // Finds any node, root or child, by category id; null when no node has that id.
            return _gamma.Find(o => o.Item.id == id);
        }

        /// <summary>
        /// Replaces the four cache tables with the in-memory brands, categories, attributes and
        /// terms. Each row holds one item serialized to a string; terms are stored one row per
        /// attribute, with the attribute id as ParentId. Each table is cleared before its rows are
        /// added. ReadFromLocalDB reads the same tables back.
        /// </summary>
        private async static void SaveFromNet()
        {
            // Salva per caching
            var listaBrand = new List<BrandDB>();
            foreach (var brand in AllBrand)
                listaBrand.Add(new BrandDB() { Brand = Serializzatore<Brand>.SerializzaString(brand) });
            LocalDB<BrandDB> storeB = new LocalDB<BrandDB>(Constants.DatabasePath);
            await storeB.ClearAsync();
            await storeB.AddAllAsync(listaBrand);

            // Salva per caching
            var listaItems = new List<CatItemDB>();
            foreach (var cati in AllCategory)
                listaItems.Add(new CatItemDB() { Category = Serializzatore<ProductCategory>.SerializzaString(cati) });
            LocalDB<CatItemDB> store = new LocalDB<CatItemDB>(Constants.DatabasePath);
            await store.ClearAsync();
            await store.AddAllAsync(listaItems);

            var listaItemsA = new List<AttribItemDB>();
            foreach (var cati in AllAttributes)
                listaItemsA.Add(new AttribItemDB() { Attribute = Serializzatore<ProductAttribute>.SerializzaString(cati) });
            LocalDB<AttribItemDB> storeA = new LocalDB<AttribItemDB>(Constants.DatabasePath);
            await storeA.ClearAsync();
            await storeA.AddAllAsync(listaItemsA);

            var listaItemsT = new List<TermItemDB>();
            foreach (var cati in AllTerms)
                listaItemsT.Add(new TermItemDB() { Term = Serializzatore<List<ProductAttributeTerm>>.SerializzaString(cati.Value), ParentId = cati.Key });
            LocalDB<TermItemDB> storeT = new LocalDB<TermItemDB>(Constants.DatabasePath);
            await storeT.ClearAsync();
            await storeT.AddAllAsync(listaItemsT);
        }
        /// <summary>
        /// Creates fresh lists for categories, attributes, brands and terms and fills them from the
        /// cache tables; empty tables give empty collections. The category tree is rebuilt right
        /// after categories load. It must run before the refresh in Init_WC, which clears lists
        /// created here.
        /// </summary>
        private async static Task ReadFromLocalDB()
        {

            AllCategory = new List<ProductCategory>();
            LocalDB<CatItemDB> store = new LocalDB<CatItemDB>(Constants.DatabasePath);
            var listaItems = await store.GetItemsAsync();
            foreach (var cat in listaItems)
            {
                AllCategory.Add(Serializzatore<ProductCategory>.DeserializzaString(cat.Category));
            }
            BindTreeCategories();

            AllAttributes = new List<ProductAttribute>();
            LocalDB<AttribItemDB> storeA = new LocalDB<AttribItemDB>(Constants.DatabasePath);
            var listaItemsA = await storeA.GetItemsAsync();
            foreach (var cat in listaItemsA)
            {
                AllAttributes.Add(Serializzatore<ProductAttribute>.DeserializzaString(cat.Attribute));
            }



            AllBrand = new List<Brand>();
            LocalDB<BrandDB> storeB = new LocalDB<BrandDB>(Constants.DatabasePath);
            var listaBrand = await storeB.GetItemsAsync();
            foreach (var brand in listaBrand)
            {
                AllBrand.Add(Serializzatore<Brand>.DeserializzaString(brand.Brand));
            }


            AllTerms = new Dictionary<int, List<ProductAttributeTerm>>();
            LocalDB<TermItemDB> storeT = new LocalDB<TermItemDB>(Constants.DatabasePath);
            var listaItemsT = await storeT.GetItemsAsync();
            foreach (var cat in listaItemsT)
            {
                AllTerms.Add(cat.ParentId, Serializzatore<List<ProductAttributeTerm>>.DeserializzaString(cat.Term));
            }

        }

        /// <summary>
        /// Timer created by TimerStart that runs the stock sync each minute.
        /// </summary>
        private static System.Timers.Timer _th = null;


        /// <summary>
        /// Entry point. It gets the logger first, since later steps log through it, and starts the
        /// catalogue load without awaiting it. It then initialises the primary adapter and creates
        /// every view model before calling any InitAsync. The InitAsync calls are not awaited and
        /// run concurrently. Last, it starts the stock timer.
        /// </summary>
        public static void Init(bool loaddata = true)
        {


            Logger = DependencyService.Get<ILogger>();
            Logger.Log(LogLevel.Debug, "Start application", "Init");

            IsRemote = false;
            // The task is discarded, so Init_WC runs alongside the rest of Init and its errors
            // reach only the console.
            _ = Init_WC();


            // Primary Adapter  ( il default )
            bool remoto = true;
            var adapter = DependencyService.Get<IAdapter>();
            adapter.Init(API_Server);
            PrimaryAdapter = adapter;



            // Collega viewModel
            Ordini = new OrdiniViewModel();
            Lotti = new LottiViewModel();
            Magazzino = new MagazzinoViewModel();
            Prodotti = new ProdottiViewModel();
            Arrivi = new ArriviViewModel();
            Categorie = new CategorieViewModel();
            Fornitori = new FornitoreViewModel();
            Clienti = new ClientiViewModel();
            CodiciIVA = new IVAViewModel();
            Impostazioni = new ImpostazioniViewModel();
            DDTUscita = new DocUscitaViewModel();
            Vettori = new VettoriViewModel();

            Impostazioni.InitAsync(loaddata);
            CodiciIVA.InitAsync(loaddata);
            Fornitori.InitAsync(loaddata);
            Prodotti.InitAsync(loaddata);
            Clienti.InitAsync(loaddata);
            Ordini.InitAsync(loaddata);
            Arrivi.InitAsync(loaddata);
            Categorie.InitAsync(loaddata);
            Lotti.InitAsync(loaddata);
            Magazzino.InitAsync(loaddata);
            DDTUscita.InitAsync(loaddata);
            Vettori.InitAsync(loaddata);

            // Timer Allineamento SCORTE ogni minuto
            TimerStart();

        }

        /// <summary>
        /// A repeat call stops and restarts the existing timer instead of creating a second one and
        /// attaching the Elapsed handler again.
        /// </summary>
        private static void TimerStart()
        {
            if (_th != null)
            {
                _th.Stop();
                _th.Start();
            }
            else
            {
                _th = new System.Timers.Timer();
                _th.Interval = 60000; // 60 Secondi
                _th.Elapsed += _th_Elapsed;
                _th.Start();
            }
        }

        private async static void _th_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopped before syncing so ticks never overlap; started again when the sync ends.
            _th.Stop();
            try
            {
                // Sync goes through the Magazzino view model, which Init creates before starting
                // the timer; the first tick comes 60 seconds after start.
                await Magazzino.SyncScorteECommerce();
            }
            finally
            {
                _th.Start();
            }
        }

        // Transazioni automatizzate per comandi di tipo
        private static List<Operation> _operazioni = new List<Operation>();
        /// <summary>
        /// True while a transaction is open; RegisterOperation records operations only while it is
        /// set.
        /// </summary>
        private static bool cacheoperation = false;
        /// <summary>
        /// Nesting depth of BeginTransaction calls; only the outermost call creates a transaction
        /// id.
        /// </summary>
        private static int _numtrans = 0;
        // The one subscriber of the transaction's Error and Rollback handlers, so that they can be
        // removed again.
        private static readonly Item _transazione = new Item();
        #region Gestione transazioni in sequenza
        // Inzia una operazione grossa che ha diverse unitaammistrazioni
        internal static void BeginTransaction()
        {
            // Calls nest: each one raises the depth, and only the first gets a new idtrans. The
            // Error and Rollback subscriptions are made on every call. Either handler first
            // removes both subscriptions and then rolls back, so later messages do not roll back
            // again until BeginTransaction subscribes anew.
            cacheoperation = true;
            _numtrans++;
            if (_numtrans == 1)
            {
                idtrans = Guid.NewGuid().ToString();
                Logger.Log(LogLevel.Debug, "BeginTransaction", idtrans);
            }

            MessagingCenter.Subscribe<Exception>(_transazione, "Error", (error) =>
            {
                MessagingCenter.Unsubscribe<Exception>(_transazione, "Error");
                MessagingCenter.Unsubscribe<Exception>(_transazione, "Rollback");
                RollbackTransaction();
            });
            MessagingCenter.Subscribe<Exception>(_transazione, "Rollback", (error) =>
            {
                MessagingCenter.Unsubscribe<Exception>(_transazione, "Error");
                MessagingCenter.Unsubscribe<Exception>(_transazione, "Rollback");
                RollbackTransaction();
            });

        }
        /// <summary>
        /// Id of the open transaction, used only in log lines and emptied when the transaction
        /// ends.
        /// </summary>
        private static string idtrans;
        // Chiude una operazione grossa che ha diverse unitaammistrazioni
        internal static void CommitTransaction()
        {

            // Only lowers the depth, and recording stops when it reaches 0. Recorded operations
            // are cleared by CompleteOperation once all are complete, or by RollbackTransaction.
            _numtrans--;
            if (_numtrans == 0) cacheoperation = false;
        }
        internal static void RollbackTransaction()
        {
            // Undoes, in recording order, each recorded operation already marked complete: an ADD
            // is removed, an EDIT is reloaded from its previous item, a DELETE is added back.
            // Operations not yet complete are dropped without undo. The list is cleared even when
            // an undo throws; that exception is rethrown wrapped in a critical error.
            Logger.Log(LogLevel.Debug, "RollbackTransaction", idtrans);
            // Svuota la coda
            cacheoperation = false;
            try
            {
                foreach (var op in _operazioni)
                {
                    if (op.IsCompleted)
                    {
                        if (op.Comando == "ADD")
                            op.ModelView.RemoveItem(op.Item);
                        else if (op.Comando == "EDIT")
                            op.ModelView.ReloadItem(op.PrevItem);
                        else if (op.Comando == "DELETE")
                            op.ModelView.AddItem(op.Item);
                    }
                }
            }
            catch (Exception ee)
            {
                throw new Exception("Errore critico! Chiudere l'applicazione e riaprirla.", ee);
            }
            finally
            {
                _operazioni.Clear();
                idtrans = "";
            }
        }
        /// <summary>
        /// Logs every command but records it only inside a transaction, returning a new Guid as the
        /// operation id. Outside a transaction it returns null, which CompleteOperation ignores.
        /// prev_item is what an EDIT rollback reloads.
        /// </summary>
        internal static string RegisterOperation(string comamdo, Item item, IRollbackItem itemsViewModel, Item prev_item = null)
        {
            Logger.Log(LogLevel.Debug, comamdo, item);
            if (!cacheoperation)
                return null;
            string trans = Guid.NewGuid().ToString();
            _operazioni.Add(new Operation()
            {
                Comando = comamdo,
                Item = item,
                ModelView = itemsViewModel,
                Id = trans,
                PrevItem = prev_item
            });
            return trans;
        }

        /// <summary>
        /// Marks one recorded operation as done. When none is left incomplete, the transaction
        /// commits: the list and idtrans are cleared and both subscriptions removed. An empty list
        /// sends two "Error" messages, one for the empty list and one for the unknown id; an
        /// unknown id alone sends one. While the transaction's subscriptions are active, each such
        /// message also triggers a rollback.
        /// </summary>
        internal static void CompleteOperation(string idOperazione)
        {
            if (string.IsNullOrEmpty(idOperazione))
                return;
            if (_operazioni.Count == 0)
                MessagingCenter.Send<Exception>(new ArgumentException("Non ci sono operazioni in sospeso!"), "Error");
            var op = _operazioni.Find(o => o.Id == idOperazione);
            if (op != null)
            {
                op.IsCompleted = true;
                var incomplete = _operazioni.FindAll(o => o.IsCompleted == false);
                if (incomplete.Count == 0)
                {
                    // Commette il lavoro
                    Logger.Log(LogLevel.Debug, "CommitTransaction", idtrans);
                    _operazioni.Clear();
                    idtrans = "";
                    MessagingCenter.Unsubscribe<Exception>(_transazione, "Error");
                    MessagingCenter.Unsubscribe<Exception>(_transazione, "Rollback");
                }
            }
            else
                MessagingCenter.Send<Exception>(new ArgumentException("Operazione non trovata!"), "Error");
        }
        #endregion





        public static async Task SendMailWithAttach(string attach, string Destinatari, string Messaggio, string Oggetto, string CCN)
        {
            // Address pattern applied to the sender, each recipient and the BCC.
            Regex email = new Regex(@"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$");

            try
            {
                if (string.IsNullOrEmpty(Destinatari))
                {
                    MessagingCenter.Send<Exception>(new Exception("Indirizzo mail del destinantario non valido!"), "Error");
                    return;
                }
                string[] dest = Destinatari.Split(',');
                string valore = dest[0].Trim();

                string mail_from = AppManager.Impostazioni.GetImpostazione<string>("EMAIL");
                if (!email.IsMatch(mail_from))
                {
                    MessagingCenter.Send<Exception>(new Exception("Indirizzo mail del mittente non valido!"), "Error");
                    return;
                }
                if (!email.IsMatch(valore))
                {
                    MessagingCenter.Send<Exception>(new Exception("Indirizzo mail del destinantario non valido!"), "Error");
                    return;
                }
                string mail_to = valore;
                // Body is the message, two carriage returns, then the FIRMA setting.
                string firma = Messaggio + "\r\r" + AppManager.Impostazioni.GetImpostazione<string>("FIRMA");

                using System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage(mail_from, mail_to);
                mail.Subject = Oggetto;
                // The Attachment constructor opens the file at path attach; a missing file throws
                // into the catch.
                var allegato = new System.Net.Mail.Attachment(attach);
                mail.Attachments.Add(allegato);

                mail.Body = firma;

                for (int i = 1; i < dest.Length; i++)
                    if (email.IsMatch(dest[i].Trim()) == true)
                        mail.CC.Add(dest[i].Trim());
                valore = CCN;
                if (!String.IsNullOrEmpty(valore))
                {
                    if (email.IsMatch(valore))
                        mail.Bcc.Add(valore);
                }

                // This is MailKit's SmtpClient; the System.Net.Mail message is converted with
                // MimeKit's explicit cast to MimeMessage when sent.
                using var client = new SmtpClient();

                string server = Impostazioni.GetImpostazione<string>("SMTP");
                string pwd = Impostazioni.GetImpostazione<string>("MAILPWD");
                bool ssl = Impostazioni.GetImpostazione<bool>("USA_SSL");
                int porta = Impostazioni.GetImpostazione<int>("SMTP_PORT");

                // Connects with USA_SSL as the useSsl argument, then authenticates with the sender
                // address as the user name and MAILPWD as the password.
                await client.ConnectAsync(server, porta, ssl);
                await client.AuthenticateAsync(mail_from, pwd);
                await client.SendAsync((MimeMessage)mail);
                await client.DisconnectAsync(true);

            }
            catch (Exception ee)
            {
                MessagingCenter.Send<Exception>(ee, "Error");
            }
        }
    }
}
