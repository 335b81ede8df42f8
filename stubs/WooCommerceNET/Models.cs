// Stand-in models of WooCommerceNET's v3 objects: the fields the app reads and writes, named as
// the WooCommerce REST API names them.
using System;
using System.Collections.Generic;

namespace WooCommerceNET.WooCommerce.v3
{
    /// <summary>
    /// Only these fields exist here, so any other field in a reply is dropped when it is read,
    /// unlike the library's far larger model. Update leaves out null fields, so the fields missing
    /// here are never sent and keep their values on the server.
    /// </summary>
    public class Product
    {
        public int? id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string description { get; set; }
        public string short_description { get; set; }
        public string sku { get; set; }
        public decimal? regular_price { get; set; }
        public decimal? sale_price { get; set; }
        public bool? manage_stock { get; set; }
        public int? stock_quantity { get; set; }
        public string backorders { get; set; }
        public bool? backorders_allowed { get; set; }
        public decimal? weight { get; set; }
        public ProductDimension dimensions { get; set; }
        public List<ProductCategoryLine> categories { get; set; }
        public List<ProductImage> images { get; set; }
        public List<ProductAttributeLine> attributes { get; set; }
        public List<int> variations { get; set; }
    }

    public class ProductDimension
    {
        public string length { get; set; }
        public string width { get; set; }
        public string height { get; set; }
    }

    public class ProductCategoryLine
    {
        public int? id { get; set; }
        public string name { get; set; }
        public string slug { get; set; }
    }

    public class ProductImage
    {
        public long? id { get; set; }
        public string src { get; set; }
        public string name { get; set; }
        public string alt { get; set; }
        public int? position { get; set; }
    }

    public class ProductAttributeLine
    {
        public int? id { get; set; }
        public string name { get; set; }
        public bool? visible { get; set; }
        public bool? variation { get; set; }
        public List<string> options { get; set; }
    }

    public class Variation
    {
        public int? id { get; set; }
        public string description { get; set; }
        public string sku { get; set; }
        public decimal? regular_price { get; set; }
        public decimal? sale_price { get; set; }
        public bool? manage_stock { get; set; }
        public int? stock_quantity { get; set; }
        public string backorders { get; set; }
        public bool? backorders_allowed { get; set; }
        public VariationImage image { get; set; }
        public List<VariationAttribute> attributes { get; set; }
    }

    public class VariationAttribute
    {
        public int? id { get; set; }
        public string name { get; set; }
        public string option { get; set; }
    }

    public class VariationImage
    {
        public int? id { get; set; }
        public string src { get; set; }
        public string name { get; set; }
        public string alt { get; set; }
    }

    public class ProductCategory
    {
        public int? id { get; set; }
        public string name { get; set; }
        public string slug { get; set; }
        public int? parent { get; set; }
    }

    public class ProductAttribute
    {
        public int? id { get; set; }
        public string name { get; set; }
    }

    public class ProductAttributeTerm
    {
        public int? id { get; set; }
        public string name { get; set; }
    }

    public class Order
    {
        public int? id { get; set; }
        public string number { get; set; }
        public string status { get; set; }
        public int? customer_id { get; set; }
        public DateTime? date_created { get; set; }
        public DateTime? date_modified { get; set; }
        public decimal? total { get; set; }
    }

    public class Customer
    {
        public int? id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
    }
}
