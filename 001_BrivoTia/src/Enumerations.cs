/*
 * Defines enumerations used across the app for fiscal regimes, document and arrival reasons,
 * packaging, weighings, payment methods, workstations, balances and transport. Several start with
 * NonSpecificato at 0, which is the value a field of that type takes when it is never assigned.
 */
namespace BrivoTia
{
    public enum RegimeFiscale 
    { 
        Ordinario, 
        NonImponibileArt41,
    }

    public enum CausaleDocumenti { Fattura, RicevutaFiscale, DDT, NotaCredito, CLD }

    /// <summary>
    /// DocumentoUscita.Causale uses this type: NotaCredito negates its accounting totals, DDT
    /// governs DataRiferimento and Ricevuta drives ScontrinoDaFare.
    /// </summary>
    public enum CausaleDocumentoUscita { NonSpecificato, DDT, Fattura, FatturaDifferita, NotaCredito, NotaDebito, Ricevuta, CLD }

    public enum CausaleDocumentoIngresso { NonSpecificato, DDTAcquisto, FatturaAcquisto, FatturaDifferitaAcquisto, NotaCreditoAcquisto, NotaDebitoAcquisto, CLDAcquisto }

    public enum CausaleArrivo : int { NonSpecificato, Acquisto, Reso, CLD }

    public enum CausaleImballaggio : int { NonSpecificato, Scontati, ResoSenzaCauzione, ResoConCauzione, Venduto, Acquisto, Propri }

    /// <summary>
    /// ClienteConverter shows a fixed label for ResoAlFornitore in place of a customer name.
    /// </summary>
    public enum CausalePesata { Vendita, ResoAlFornitore, Altro }

    public enum MetodiPagamento { Contanti, Assegno, Bonifico, CartaBancomat }

    public enum TipoPostazione { Ufficio, Esterna, Amministrativa }

    public enum TipoSaldo { NonSpecificato, Economico, Imballi }

    public enum Trasporto : int { Nessuno, Cedente, Cessionario, Vettore }
}
