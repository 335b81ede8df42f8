namespace BrivoTia.ViewModels
{
    /// <summary>
    /// Price-list categories, with no extra behaviour over the base view model.
    /// </summary>
    public class CategorieViewModel : ItemsViewModel<Models.Listino.Categoria>
    {
        public CategorieViewModel ()
        {
            Title = "Categorie";
            SubscribeString = "Categoria";
            DataStoreName = "UWP_Categorie";
        }
    }
}
