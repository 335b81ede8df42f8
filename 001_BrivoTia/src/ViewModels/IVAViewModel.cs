namespace BrivoTia.ViewModels
{
    /// <summary>
    /// VAT code list, with no extra behaviour over the base view model.
    /// </summary>
    public class IVAViewModel : ItemsViewModel<Models.CodiceIVA>
    {
        public IVAViewModel ()
        {
            Title = "Codici IVA";
            SubscribeString = "CodIva";
            DataStoreName = "UWP_CodiciIVA";
        }
    }
}
