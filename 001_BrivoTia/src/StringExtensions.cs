using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace BrivoTia
{
    public static class StringExtensions
    {
        /// <summary>
        /// The options as one comma-separated text.
        /// </summary>
        public static string Lista(List<string> valori)
        {
            return valori == null ? "" : string.Join(", ", valori);
        }

        /// <summary>
        /// Removes HTML tags and line breaks and decodes entities, as the shop returns text.
        /// </summary>
        public static string Strip(this string testo)
        {
            return testo == null ? null : WebUtility.HtmlDecode(Regex.Replace(testo, "<[^>]*>|\r|\n", ""));
        }

        /// <summary>
        /// "FatturaDifferita" gives "Fattura Differita", "DDTAcquisto" gives "DDT Acquisto".
        /// </summary>
        public static string SplitCamelCase(this string testo)
        {
            return Regex.Replace(testo, "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }

        /// <summary>
        /// Deep copy of any serializable object.
        /// </summary>
        public static T BinaryClone<T>(this T oggetto)
        {
            return Serializzatore<T>.BinaryClone(oggetto);
        }
    }
}
