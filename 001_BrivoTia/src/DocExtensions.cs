/*
 * Extension methods on outgoing documents compute batch cost and a per-VAT-code summary of taxable
 * amounts and tax. The single-document summary groups service lines or ordered batches by VAT code
 * and adds the document's accessory costs to the row coded "4" at 4 percent. It then rounds every
 * row with Tronca and derives the tax from the rounded taxable amount. Documents dated from a
 * cutoff onward go to NewGetDettaglioIVA, which always applies accessory costs; the older path
 * applies them only from an earlier cutoff. The list overloads build the summary for each document
 * and merge the rows by code.
 */
using System;
using System.Collections.Generic;

namespace BrivoTia
{
    public static class DocExtensions
    {
        /// <summary>
        /// Rounds to two decimal places with banker's rounding, so a midpoint goes to the even last
        /// digit: 2.345 becomes 2.34 and 2.355 becomes 2.36.
        /// </summary>
        public static decimal Tronca(this decimal valore)
        {
            return decimal.Round(valore, 2, MidpointRounding.ToEven);
        }

        /// <summary>
        /// Determina il costo dei prodotti della transazione. 
        /// </summary>
        /// <remarks>
        /// Per ogni lotto ordinato viene usato il costo del lotto in archivio; se il lotto non è in archivio, viene usato il costo del lotto ordinato.
        /// I documenti di servizio hanno costo zero.
        /// </remarks>
        /// <param name="doc">Documento in oggetto</param>
        /// <returns>Costo dei lotti del documento</returns>
        public static decimal CostoLotti(this Models.Documenti.DocumentoUscita doc)
        {
            if (doc.IsServizio)
                return decimal.Zero;
            else
            {
                decimal costo;
                costo = 0;
                foreach (var lo in doc.LottiOrdinati)
                {
                    // The archived batch cost takes precedence over the cost carried on the
                    // ordered batch; the latter is used only when GetItem returns null.
                    Models.Lotto lm = AppManager.Lotti.GetItem(lo.IdLotto);
                    if (lm != null)
                        costo += lm.Costo * lo.Netto;
                    else
                        costo += lo.Lotto.Costo * lo.Netto;
                }
                return costo;
            }
        }

        public static List<Util.RiepilogoIVA> GetDettaglioIVA (this BrivoTia.Models.Documenti.DocumentoUscita doc)
        {
            // Newer documents are handled entirely by NewGetDettaglioIVA. Below, older documents
            // differ only in that accessory costs are added from a second, earlier cutoff onward,
            // so before that cutoff they are left out of the summary.
            if (doc.Data >= new DateTime(2019, 6, 1))
                return doc.NewGetDettaglioIVA();

            List<Util.RiepilogoIVA> tab = new List<Util.RiepilogoIVA>();
            if (doc.IsServizio)
            {
                foreach (Models.Servizio ser in doc.Servizi)
                {
                    // Service lines sharing a VAT code accumulate into one row; the first
                    // occurrence creates it and sets the percentage from that line's code.
                    Util.RiepilogoIVA l = tab.Find(o => o.Codice == ser.CodiceIVA.Codice);
                    if (l == null)
                    {
                        l = new Util.RiepilogoIVA();
                        l.Codice = ser.CodiceIVA.Codice;
                        l.Percentuale = ser.CodiceIVA.PercentualeIVA;
                        tab.Add(l);
                    }
                    l.Imponibile += ser.Imponibile;
                }
                // Accessory costs go into the row with code "4". If the services already created
                // that row, the costs are merged into it and the percentage already on it is kept.
                if (doc.Data >= new DateTime (2019, 5, 1) && doc.CostiAccessori > 0)
                {
                    Util.RiepilogoIVA l = tab.Find(o => o.Codice == "4");
                    if (l == null)
                    {
                        l = new Util.RiepilogoIVA();
                        l.Codice = "4";
                        l.Percentuale = 4;
                        tab.Add(l);
                    }
                    l.Imponibile += doc.CostiAccessori;
                }
                // Rounding happens per row after all amounts are summed, and the tax is computed
                // on the rounded taxable: 10.125 becomes 10.12, and at 22 percent 2.2264 gives
                // 2.23.
                foreach (Util.RiepilogoIVA r in tab)
                {
                    r.Imponibile = Tronca(r.Imponibile);
                    r.IVA = Tronca(r.Imponibile * r.Percentuale / 100);
                }
                return tab;
            }
            else
            {
                foreach (Models.LottoOrdinato lotto in doc.LottiOrdinati)
                {
                    // Batches with IVA zero or below are skipped, so their taxable amount appears
                    // in no row.
                    if (lotto.IVA > 0)
                    {
                        // Rows are keyed on the VAT code of the batch's Lotto, not on the IVA
                        // value tested above.
                        Util.RiepilogoIVA l = tab.Find(o => o.Codice == lotto.Lotto.CodiceIVA.Codice);
                        if (l == null)
                        {
                            l = new Util.RiepilogoIVA();
                            l.Codice = lotto.Lotto.CodiceIVA.Codice;
                            l.Percentuale = lotto.Lotto.CodiceIVA.PercentualeIVA;
                            tab.Add(l);
                        }
                        l.Imponibile += lotto.Imponibile;
                    }
                }
                if (doc.Data >= new DateTime(2019, 5, 1) && doc.CostiAccessori > 0)
                {
                    Util.RiepilogoIVA l = tab.Find(o => o.Codice == "4");
                    if (l == null)
                    {
                        l = new Util.RiepilogoIVA();
                        l.Codice = "4";
                        l.Percentuale = 4;
                        tab.Add(l);
                    }
                    l.Imponibile += doc.CostiAccessori;
                }
                foreach (Util.RiepilogoIVA r in tab)
                {
                    r.Imponibile = Tronca(r.Imponibile);
                    r.IVA = Tronca (r.Imponibile * r.Percentuale / 100);
                }
                return tab;
            }
        }
        /// <summary>
        /// Uses the same grouping, accessory-cost and rounding steps as the older path, except that
        /// accessory costs are added whenever they are positive, with no date check.
        /// </summary>
        public static List<Util.RiepilogoIVA> NewGetDettaglioIVA(this BrivoTia.Models.Documenti.DocumentoUscita doc)
        {
            List<Util.RiepilogoIVA> tab = new List<Util.RiepilogoIVA>();
            Util.RiepilogoIVA l;
            if (doc.IsServizio)
            {
                foreach (Models.Servizio ser in doc.Servizi)
                {
                    l = tab.Find(o => o.Codice == ser.CodiceIVA.Codice);
                    if (l == null)
                    {
                        l = new Util.RiepilogoIVA();
                        l.Codice = ser.CodiceIVA.Codice;
                        l.Percentuale = ser.CodiceIVA.PercentualeIVA;
                        tab.Add(l);
                    }
                    l.Imponibile += ser.Imponibile;
                }
                if (doc.CostiAccessori > 0)
                {
                    l = tab.Find(o => o.Codice == "4");
                    if (l == null)
                    {
                        l = new Util.RiepilogoIVA();
                        l.Codice = "4";
                        l.Percentuale = 4;
                        tab.Add(l);
                    }
                    l.Imponibile += doc.CostiAccessori;
                }
                foreach (Util.RiepilogoIVA r in tab)
                {
                    r.Imponibile = Tronca(r.Imponibile);
                    r.IVA = Tronca(r.Imponibile * r.Percentuale / 100);
                }
                return tab;
            }
            else
            {
                foreach (Models.LottoOrdinato lotto in doc.LottiOrdinati)
                {
                    if (lotto.IVA > 0)
                    {
                        l = tab.Find(o => o.Codice == lotto.Lotto.CodiceIVA.Codice);
                        if (l == null)
                        {
                            l = new Util.RiepilogoIVA();
                            l.Codice = lotto.Lotto.CodiceIVA.Codice;
                            l.Percentuale = lotto.Lotto.CodiceIVA.PercentualeIVA;
                            tab.Add(l);
                        }
                        l.Imponibile += lotto.Imponibile;
                    }
                }
                if (doc.CostiAccessori > 0)
                {
                    l = tab.Find(o => o.Codice == "4");
                    if (l == null)
                    {
                        l = new Util.RiepilogoIVA();
                        l.Codice = "4";
                        l.Percentuale = 4;
                        tab.Add(l);
                    }
                    l.Imponibile += doc.CostiAccessori;
                }
                foreach (Util.RiepilogoIVA r in tab)
                {
                    r.Imponibile = Tronca(r.Imponibile);
                    r.IVA = Tronca(r.Imponibile * r.Percentuale / 100);
                }
                return tab;
            }
        }


        /// <summary>
        /// Merges the summaries of several documents by VAT code. The first row seen for a code is
        /// added by reference, and later rows are summed into it, taxable and tax separately. The
        /// sums are not re-rounded and the tax is not recomputed: two documents of 10.12 at 22
        /// percent give 2.23 each, 4.46 in total, where the merged taxable of 20.24 would give
        /// 4.45.
        /// </summary>
        public static List<Util.RiepilogoIVA> GetDettaglioIVAContabile( this List<BrivoTia.Models.Documenti.DocumentoUscita> docs)
        {
            List<Util.RiepilogoIVA> tab = new List<Util.RiepilogoIVA>();
            List<Util.RiepilogoIVA> riepilogo;
            Util.RiepilogoIVA iva;
            // An empty list of documents returns an empty table.
            foreach (var doc in docs)
            {
                riepilogo = doc.GetDettaglioIVA();
                foreach (Util.RiepilogoIVA riep in riepilogo)
                {
                    iva = tab.Find(o => o.Codice == riep.Codice);
                    if (iva == null)
                        tab.Add(riep);
                    else
                    {
                        iva.Imponibile += riep.Imponibile;
                        iva.IVA += riep.IVA;
                    }
                }
            }
            return tab;
        }

        /// <summary>
        /// Crea un elenco di oggetti del tipo Util.RiepilogoIVA
        /// </summary>
        /// <param name="docs">Elenco di generico documento da processare</param>
        public static List<Util.RiepilogoIVA> GetDettaglioIVA(this List<BrivoTia.Models.Documenti.DocumentoUscita> docs)
        {
            // Performs the same merge as GetDettaglioIVAContabile, with the same summing of
            // already rounded values.
            List<Util.RiepilogoIVA> tab = new List<Util.RiepilogoIVA>();
            List<Util.RiepilogoIVA> riepilogo;
            Util.RiepilogoIVA iva;
            foreach (var doc in docs)
            {
                riepilogo = doc.GetDettaglioIVA();
                foreach (Util.RiepilogoIVA riep in riepilogo)
                {
                    iva = tab.Find(o => o.Codice == riep.Codice);
                    if (iva == null)
                        tab.Add(riep);
                    else
                    {
                        iva.Imponibile += riep.Imponibile;
                        iva.IVA += riep.IVA;
                    }
                }
            }
            return tab;
        }
    }
}
