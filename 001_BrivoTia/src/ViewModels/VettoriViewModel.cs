/*
 * Configures the shared ItemsViewModel for Vettore items with its title, subscription key and
 * store name.
 */
namespace BrivoTia.ViewModels
{
    public class VettoriViewModel : ItemsViewModel<Models.Vettore>
    {
        public VettoriViewModel ()
        {
            Title = "Vettori";
            SubscribeString = "Vettore";
            DataStoreName = "UWP_Vettori";
        }
    }
}
