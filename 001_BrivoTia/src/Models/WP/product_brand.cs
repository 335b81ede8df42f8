/*
 * Holds just an integer id and a name, with no further logic.
 */
using Newtonsoft.Json;
using WordPressPCL.Models;

namespace BrivoTia.Models.WP
{
    class product_brand
	{
		public int id { get; set; }
		public string name { get; set; }
	}
}
