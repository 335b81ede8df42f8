namespace BrivoTia.ViewModels
{
    /// <summary>
    /// Goods arrivals, with no extra behaviour over the base view model.
    /// </summary>
    public class ArriviViewModel : ItemsViewModel<Models.Arrivo>
    {
        public ArriviViewModel ()
        {
            Title = "Arrivi";
            SubscribeString = "Arrivo";
            DataStoreName = "UWP_Arrivi";
        }
    }
}
