// Stand-in for WooCommerceNET's v3 entry point: the product, variation, order, customer, category
// and attribute calls that the app makes, each one HTTP request to the WooCommerce v3 routes.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace WooCommerceNET.WooCommerce.v3
{
    public class WCObject
    {
        public WCObject(RestAPI api)
        {
            Product = new ProductApi(api);
            Order = new OrderApi(api);
            Customer = new CustomerApi(api);
            Category = new CategoryApi(api);
            Attribute = new AttributeApi(api);
        }

        public ProductApi Product { get; }
        public OrderApi Order { get; }
        public CustomerApi Customer { get; }
        public CategoryApi Category { get; }
        public AttributeApi Attribute { get; }
    }

    public class ProductApi
    {
        private readonly RestAPI _api;
        public ProductApi(RestAPI api) { _api = api; Variations = new VariationApi(api); }
        public VariationApi Variations { get; }

        public Task<Product> Get(int id) => _api.SendAsync<Product>(HttpMethod.Get, $"products/{id}");
        public Task<Product> Add(Product item) => _api.SendAsync<Product>(HttpMethod.Post, "products", null, item);
        public Task<Product> Update(int id, Product item) => _api.SendAsync<Product>(HttpMethod.Put, $"products/{id}", null, item);
        public Task<Product> UpdateWithNull(int id, object item) => _api.SendAsync<Product>(HttpMethod.Put, $"products/{id}", null, item, true);
        public Task<Product> Delete(int id, bool force = false) =>
            _api.SendAsync<Product>(HttpMethod.Delete, $"products/{id}", new Dictionary<string, string> { { "force", force ? "true" : "false" } });
    }

    public class VariationApi
    {
        private readonly RestAPI _api;
        public VariationApi(RestAPI api) { _api = api; }

        public Task<Variation> Get(int id, int parentId) => _api.SendAsync<Variation>(HttpMethod.Get, $"products/{parentId}/variations/{id}");
        /// <summary>
        /// This always asks for one page of at most 100 variations and takes no query parameters
        /// from the caller, unlike the library's GetAll. A product with more variations gives back
        /// only the first 100.
        /// </summary>
        public Task<List<Variation>> GetAll(int? parentId) =>
            _api.SendAsync<List<Variation>>(HttpMethod.Get, $"products/{parentId}/variations", new Dictionary<string, string> { { "per_page", "100" } });
        public Task<Variation> Add(Variation item, int parentId) => _api.SendAsync<Variation>(HttpMethod.Post, $"products/{parentId}/variations", null, item);
        public Task<Variation> Update(int id, Variation item, int parentId) => _api.SendAsync<Variation>(HttpMethod.Put, $"products/{parentId}/variations/{id}", null, item);
        public Task<Variation> UpdateWithNull(int id, int parentId, object item) =>
            _api.SendAsync<Variation>(HttpMethod.Put, $"products/{parentId}/variations/{id}", null, item, true);
        public Task<Variation> Delete(int id, int parentId, bool force = false) =>
            _api.SendAsync<Variation>(HttpMethod.Delete, $"products/{parentId}/variations/{id}", new Dictionary<string, string> { { "force", force ? "true" : "false" } });
    }

    public class OrderApi
    {
        private readonly RestAPI _api;
        public OrderApi(RestAPI api) { _api = api; }
        public Task<List<Order>> GetAll(Dictionary<string, string> parms = null) => _api.SendAsync<List<Order>>(HttpMethod.Get, "orders", parms);
    }

    public class CustomerApi
    {
        private readonly RestAPI _api;
        public CustomerApi(RestAPI api) { _api = api; }
        public Task<Customer> Get(int id) => _api.SendAsync<Customer>(HttpMethod.Get, $"customers/{id}");
    }

    public class CategoryApi
    {
        private readonly RestAPI _api;
        public CategoryApi(RestAPI api) { _api = api; }
        public Task<List<ProductCategory>> GetAll(Dictionary<string, string> parms = null) =>
            _api.SendAsync<List<ProductCategory>>(HttpMethod.Get, "products/categories", parms);
    }

    public class AttributeApi
    {
        private readonly RestAPI _api;
        public AttributeApi(RestAPI api) { _api = api; Terms = new AttributeTermApi(api); }
        public AttributeTermApi Terms { get; }
        public Task<List<ProductAttribute>> GetAll(Dictionary<string, string> parms = null) =>
            _api.SendAsync<List<ProductAttribute>>(HttpMethod.Get, "products/attributes", parms);
    }

    public class AttributeTermApi
    {
        private readonly RestAPI _api;
        public AttributeTermApi(RestAPI api) { _api = api; }
        public Task<List<ProductAttributeTerm>> GetAll(int? attributeId, Dictionary<string, string> parms = null) =>
            _api.SendAsync<List<ProductAttributeTerm>>(HttpMethod.Get, $"products/attributes/{attributeId}/terms", parms);
    }
}
