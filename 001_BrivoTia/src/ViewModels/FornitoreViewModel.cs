using System.Linq;

namespace BrivoTia.ViewModels
{
    /// <summary>
    /// Supplier list; new suppliers get the code after the highest numeric one.
    /// </summary>
    public class FornitoreViewModel : ItemsViewModel<Models.Fornitore>
    {
        public FornitoreViewModel ()
        {
            Title = "Fornitori";
            SubscribeString = "Fornitore";
            DataStoreName = "UWP_Fornitori";
        }

        public string GetNextCode()
        {
            return CodiceSuccessivo(Items.Select(o => o.Codice));
        }

        /// <summary>
        /// One more than the highest code that is a number; "1" when there is none.
        /// </summary>
        internal static string CodiceSuccessivo(System.Collections.Generic.IEnumerable<string> codici)
        {
            return (codici.Select(c => int.TryParse(c, out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1).ToString();
        }
    }
}
