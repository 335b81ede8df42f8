using System.Linq;

namespace BrivoTia.ViewModels
{
    /// <summary>
    /// Customer list; new customers get the code after the highest numeric one.
    /// </summary>
    public class ClientiViewModel : ItemsViewModel<Models.Cliente>
    {
        public ClientiViewModel ()
        {
            Title = "Clienti";
            SubscribeString = "Cliente";
            DataStoreName = "UWP_Clienti";
        }

        public string GetNextCode()
        {
            return FornitoreViewModel.CodiceSuccessivo(Items.Select(o => o.Codice));
        }
    }
}
