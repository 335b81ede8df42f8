/*
 * Models a product as a wrapper around a WooCommerce v3 Product. Most of its properties read and
 * write fields of WooProduct directly, so any edit lands in the object that carries the
 * WooCommerce data, and only a few values such as Codice, PrezzoNegozio, Brand and Categoria live
 * on this class. Text and Nome both map to the WooCommerce name, and Description maps to Codice.
 * The VAT code falls back lazily to the first one loaded in AppManager.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrivoTia.Models
{
    public class Prodotto : Item
    {
        private Brand _brand;
        private CodiceIVA _codIva = null;

        /// <summary>
        /// Every forwarding property below dereferences WooProduct, and the dimension properties
        /// also dereference WooProduct.dimensions, so both are created here and must stay non-null.
        /// </summary>
        public Prodotto()
        {
            WooProduct = new WooCommerceNET.WooCommerce.v3.Product();
            WooProduct.dimensions = new WooCommerceNET.WooCommerce.v3.ProductDimension();
        }

        public string Codice { get; set; }

        /// <summary>
        /// The barcode is stored as the WooCommerce sku.
        /// </summary>
        public string Barcode
        {
            get
            {
                return WooProduct.sku;
            }
            set
            {
                WooProduct.sku = value;
            }
        }

        public string Nome
        {
            get
            {
                return WooProduct.name;
            }
            set
            {
                WooProduct.name = value;
            }
        }

        public string Descrizione
        {
            get
            {
                return WooProduct.description;
            }
            set
            {
                WooProduct.description = value;
            }
        }

        public string DescrizioneBreve
        {
            get
            {
                return WooProduct.short_description;
            }
            set
            {
                WooProduct.short_description = value;
            }
        }

        public decimal? Peso
        {
            get
            {
                return WooProduct.weight;
            }
            set
            {
                WooProduct.weight = value;
            }
        }

        /// <summary>
        /// Dimensions are kept as strings, as the WooCommerce dimension object holds them.
        /// </summary>
        public string Altezza
        {
            get
            {
                return WooProduct.dimensions.height;
            }
            set
            {
                WooProduct.dimensions.height = value;
            }
        }

        public string Larghezza
        {
            get
            {
                return WooProduct.dimensions.width;
            }
            set
            {
                WooProduct.dimensions.width = value;
            }
        }

        public string Lunghezza
        {
            get
            {
                return WooProduct.dimensions.length;
            }
            set
            {
                WooProduct.dimensions.length = value;
            }
        }


        /// <summary>
        /// Reads the WooCommerce regular price and reports a missing price as 0. Setting 0 stores
        /// 0, not null.
        /// </summary>
        public decimal Listino
        {
            get
            {
                return WooProduct.regular_price ?? 0.0M;
            }
            set
            {
                WooProduct.regular_price = value;
            }
        }

        /// <summary>
        /// Works the same way as Listino, but on the sale price. A Servizio hides this property
        /// with its own stored price.
        /// </summary>
        public decimal Prezzo
        {
            get
            {
                return WooProduct.sale_price ?? 0.0M;
            }
            set
            {
                WooProduct.sale_price = value;
            }
        }

        public bool BackOrder { get; set; }

        public decimal PrezzoNegozio { get; set; }

        [JsonIgnore]
        public override string Description
        {
            get
            {
                return Codice;
            }

            set
            {
                Codice = value;
            }
        }

        public CodiceIVA CodiceIVA
        {
            get
            {
                // With no code chosen and at least one code loaded, the first code is taken and
                // cached in _codIva, so later changes to the loaded list do not change it. With a
                // null or empty list the result stays null.
                if (_codIva == null && AppManager.CodiciIVA?.Items.Count > 0)
                    _codIva = AppManager.CodiciIVA.Items[0];
                return _codIva;
            }
            set
            {
                _codIva = value;
            }
        }

        [JsonIgnore]
        public override string Text
        {
            get
            {
                return WooProduct.name;
            }

            set
            {
                WooProduct.name = value;
            }
        }

        public WooCommerceNET.WooCommerce.v3.Product WooProduct { get; set; }
        public bool Published { get; set; }
        public Brand Brand
        {
            get => _brand;
            set
            {
                _brand = value;
                OnPropertyChanged("Brand");
            }
        }

        /// <summary>
        /// Stock.CodiceVariante matches a variation's description against the lot description to
        /// pick that variation's sku.
        /// </summary>
        public List<WooCommerceNET.WooCommerce.v3.Variation> Variazioni { get; set; }

        public Listino.Categoria Categoria { get;  set; }
    }
}
