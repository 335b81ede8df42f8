/*
 * Plain id and name pair with no behaviour of its own.
 */
namespace BrivoTia.Models
{
    public class Brand
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
