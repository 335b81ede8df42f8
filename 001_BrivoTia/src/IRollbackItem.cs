/*
 * Lists document types covering both purchase and sales causali plus Altro. It also declares
 * IRollbackItem, whose implementers reload, remove or add an Item.
 */
using BrivoTia.Persist;
using BrivoTia.Models;

namespace BrivoTia
{
    public enum TipoDocumento
    {
        NonSpecificato,
        DDTAcquisto,
        FatturaAcquisto,
        FatturaDifferitaAcquisto,
        NotaCreditoAcquisto,
        NotaDebitoAcquisto,
        CLDAcquisto,
        DDT,
        Fattura,
        FatturaDifferita,
        NotaCredito,
        NotaDebito,
        Ricevuta,
        CLD,
        Altro
    }

    public interface IRollbackItem
    {
        void ReloadItem(Item item);
        void RemoveItem(Item item);
        void AddItem(Item item);
    }
}
