using System;
using System.Collections.Generic;
using System.Linq;
using BrivoTia.Models;
using BrivoTia.Util;
using WooCommerceNET.WooCommerce.v3;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewProdottoPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and cleared after the first successful save. While true,
        /// Salva checks the code for duplicates and sends "AddProdotto". Once false, it skips that
        /// check and sends "EditProdotto".
        /// </summary>
        private Boolean nuovo;

        public Prodotto Item { set; get; }

        public List<CheckItem> Attributi { set; get; } = new List<CheckItem>();

        public NewProdottoPage(Prodotto prodotto)
        {
            InitializeComponent();
            Item = prodotto;
            // A null or empty Id marks a product that has not been saved yet.
            nuovo = String.IsNullOrEmpty(Item.Id);

            // Swaps the product's Brand for the object in AppManager.AllBrand with the same Id, so
            // Item.Brand is an element of the list that Brands returns. If no brand matches, the
            // original object is kept.
            if (Item.Brand != null)
            {
                Brand findBrand = AppManager.AllBrand.Find(o => o.Id == Item.Brand.Id);
                if (findBrand != null)
                    Item.Brand = findBrand;
            }

            // Each known attribute becomes a root CheckItem, and each of its terms in
            // AppManager.AllTerms, indexed by the attribute id, becomes one of its SubItems. When
            // AllTerms is empty, every attribute is added with no sub items.
            foreach (ProductAttribute attr in AppManager.AllAttributes)
            {
                ProductAttributeLine findAttr = prodotto.WooProduct.attributes?.Find(o => o.id == attr.id);
                CheckItem conversion = new CheckItem {Id = attr.id.Value, Name = attr.name };

                if (AppManager.AllTerms.Count > 0)
                {
                    foreach (ProductAttributeTerm term in AppManager.AllTerms[attr.id.Value])
                    {
                        conversion.SubItems.Add(new CheckItem { Id = term.id.Value, Name = term.name });
                    }
                }
 
                Attributi.Add(conversion);
            }

            // The terms of four attributes are reordered by where their Name appears in this copy
            // of Constants.Taglie. IndexOf returns -1 for a name not in the list, so such names
            // sort before every listed one. For example, with ordine ["S","M","L"], the terms L,
            // X, S become X, S, L.
            var ordine = new List<string>(Constants.Taglie);
            // Each of the ids 15, 2, 22 and 23 gets the same reordering if Attributi has it. Any
            // other attribute keeps the order from AllTerms. SubItems is replaced with a new
            // ObservableCollection rather than reordered in place.
            var taglia = Attributi.FirstOrDefault(o=>o.Id == 15);
            if (taglia != null)
            {
                var sottoLista = taglia.SubItems.ToList();
                sottoLista.Sort((a, b) => ordine.IndexOf(a.Name).CompareTo(ordine.IndexOf(b.Name)));
                taglia.SubItems = new System.Collections.ObjectModel.ObservableCollection<CheckItem>(sottoLista);
            }
            taglia = Attributi.FirstOrDefault(o => o.Id == 2);
            if (taglia != null)
            {
                var sottoLista = taglia.SubItems.ToList();
                sottoLista.Sort((a, b) => ordine.IndexOf(a.Name).CompareTo(ordine.IndexOf(b.Name)));
                taglia.SubItems = new System.Collections.ObjectModel.ObservableCollection<CheckItem>(sottoLista);
            }
            taglia = Attributi.FirstOrDefault(o => o.Id == 22);
            if (taglia != null)
            {
                var sottoLista = taglia.SubItems.ToList();
                sottoLista.Sort((a, b) => ordine.IndexOf(a.Name).CompareTo(ordine.IndexOf(b.Name)));
                taglia.SubItems = new System.Collections.ObjectModel.ObservableCollection<CheckItem>(sottoLista);
            }
            taglia = Attributi.FirstOrDefault(o => o.Id == 23);
            if (taglia != null)
            {
                var sottoLista = taglia.SubItems.ToList();
                sottoLista.Sort((a, b) => ordine.IndexOf(a.Name).CompareTo(ordine.IndexOf(b.Name)));
                taglia.SubItems = new System.Collections.ObjectModel.ObservableCollection<CheckItem>(sottoLista);
            }

            // CheckedItems is replaced, so only the product's own categories start checked. Each
            // one is resolved to its tree node through AppManager.getCategoriaNode using the
            // category id.
            if (prodotto.WooProduct.categories != null)
            {
                SfTreeViewCat.CheckedItems = new System.Collections.ObjectModel.ObservableCollection<object>();
                foreach (var cat in prodotto.WooProduct.categories)
                {
                    SfTreeViewCat.CheckedItems.Add(AppManager.getCategoriaNode(cat.id));
                }
            }
            if (prodotto.WooProduct.attributes != null)
            {
                // Only term objects taken from Attributi are added here. Root attribute items are
                // never put into CheckedItems directly.
                SfTreeViewAttrib.CheckedItems = new System.Collections.ObjectModel.ObservableCollection<object>();
                foreach (var attr in prodotto.WooProduct.attributes)
                {
                    // Attributes missing from AllAttributes are skipped. Options are matched to
                    // terms by exact name, and unmatched options are left unchecked.
                    var sottoalbero = Attributi.Find(o => o.Id == attr.id);
                    if (sottoalbero == null)
                        continue;
                    foreach (string option in attr.options)
                    {
                        var termine = sottoalbero.SubItems.FirstOrDefault(o=>o.Name == option);
                        if (termine != null)
                            SfTreeViewAttrib.CheckedItems.Add(termine);
                    }
                }
            }

            // Set after Item, Attributi and the checked items are filled in, so bindings to this
            // page see the completed data.
            BindingContext = this;


            Title = "Dati generali";

            this.AddCommonToolbar();
        }

        public List<string> NomiIVA
        {
            // Builds a new list of codes from AppManager.CodiciIVA every time it is read.
            get { return AppManager.CodiciIVA.Items.Select(b => b.Codice).ToList(); }
        }

        public List<Brand> Brands
        {
            get { return AppManager.AllBrand; }
        }

        public System.Collections.ObjectModel.ObservableCollection<ItemTreeNode<ProductCategory>> Categorie
        {
            get { return AppManager.CategorieTree; }
        }

        /// <summary>
        /// Checks that Codice is filled in, then rebuilds the product's attributes and categories
        /// from the checked nodes of the two trees. It then uppercases the code and, for a new
        /// product, rejects a code already used by another product. Finally it sends Item through
        /// MessagingCenter and pops the page if chiudi is true. Because it is async void, callers
        /// cannot await it, and either alert ends it before any message is sent.
        /// </summary>
        public async void Salva(bool chiudi = true)
        {
            String msg = "";

            if (String.IsNullOrEmpty(Item.Codice))
                msg = "Inserire il codice dell'articolo";

            if (msg != "")
            {
                await DisplayAlert(" Inserimento dati", msg, "Ok");
                return;
            }

            // The attribute list is rebuilt from scratch, so any attribute left unchecked in the
            // tree is dropped from the product.
            Item.WooProduct.attributes = new List<ProductAttributeLine>();

            var attributi = SfTreeViewAttrib.GetCheckedNodes();
            if (attributi.Count > 0)
            {
                foreach (var nodo in attributi)
                {
                    // A checked root node adds its attribute with an empty options list, unless a
                    // term checked before it already added the line. A checked term adds its name
                    // to its parent's line.
                    if (nodo.ParentNode == null)
                    {
                        var corrente = nodo.Content as CheckItem;
                        // Skips a root whose line was already created by one of its terms, so each
                        // attribute id appears at most once.
                        if (Item.WooProduct.attributes.Any(o => o.id == corrente.Id))
                            continue;
                        List<string> productAttributeOption = new List<string>();
                        Item.WooProduct.attributes.Add(new ProductAttributeLine()
                        {
                            id = corrente.Id,
                            name = corrente.Name,
                            visible = true,
                            options = productAttributeOption
                        });
                    }
                    else
                    {
                        var parente = nodo.ParentNode.Content as CheckItem;
                        var attr = Item.WooProduct.attributes.FirstOrDefault(o => o.id == parente.Id);
                        // A term may come before its parent in the checked nodes, or its parent
                        // may not be checked itself. In that case the line is built here from
                        // AllAttributes. If the attribute is not found there, the term is ignored.
                        if (attr == null)
                        {
                            var exists = AppManager.AllAttributes.Find(o => o.id == parente.Id);
                            if (exists != null)
                            {
                                // The nullable id from AllAttributes is cast to int for the line.
                                attr = new ProductAttributeLine() { id = (int)exists.id, name = exists.name, visible = true, options = new List<string>() };
                                Item.WooProduct.attributes.Add(attr);
                            }
                        }
                        if (attr != null)
                        {
                            var corrente = nodo.Content as CheckItem;
                            attr.options.Add(corrente.Name);
                        }
                    }
                }
            }
            else
            {
                // When no attribute node is checked, the product type is set to "simple".
                Item.WooProduct.type = "simple";
            }

            Item.WooProduct.backorders_allowed = Item.BackOrder;

            // Categories are also rebuilt from scratch. Each checked node's Content is an
            // ItemTreeNode<ProductCategory>, and its Item supplies the id, name and slug.
            Item.WooProduct.categories = new List<ProductCategoryLine>();
            foreach (var nodo in SfTreeViewCat.GetCheckedNodes())
            {
                var categoria = nodo.Content as ItemTreeNode<ProductCategory>;
                Item.WooProduct.categories.Add(new ProductCategoryLine()
                {
                    id = categoria.Item.id,
                    name = categoria.Item.name,
                    slug = categoria.Item.slug
                });
            }

            // The code is uppercased before the duplicate check, so "ab12" is compared as "AB12"
            // against each product's Codice. The comparison is exact string equality.
            Item.Codice = Item.Codice.ToUpper();

            if (nuovo)
            {
                Prodotto controlla = AppManager.Prodotti.Items.FirstOrDefault(o => o.Codice == Item.Codice);
                if (controlla != null)
                {
                    await DisplayAlert(" Inserimento dati",
                        $"Attenzione. Il codice indicato è gia associato ad un altro prodotto.\r\n{controlla.Nome}", "Ok");
                    return;
                }
            }

            // Item itself is the message sender. Which of the two message names is used depends
            // only on nuovo.
            if (nuovo)
                MessagingCenter.Send(Item, "AddProdotto");
            else
                MessagingCenter.Send(Item, "EditProdotto");

            // After a successful send, a later Salva(false) on the same page is treated as an edit
            // and skips the duplicate check.
            nuovo = false;

            // With chiudi false, the page stays open after the message is sent.
            if (chiudi)
                await Navigation.PopAsync();

        }

    }
}
