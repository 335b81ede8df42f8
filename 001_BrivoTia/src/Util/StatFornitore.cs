/*
 * Aggregates a supplier's GruppoLotti groups into totals by summing over every stock in every
 * group, recomputing on each read. The supplier name is looked up through AppManager.Fornitori and
 * is null when no match exists. Gruppi must be set before any total is read. UltimoCarico needs at
 * least one group holding at least one stock, because Max on an empty sequence throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivoTia.Util
{
    public class StatFornitore
    {
        public string IdFornitore {get;set;}
        public string FornitoreName
        {
            get => AppManager.Fornitori.GetItem(IdFornitore)?.Nome;
        }
        public List<GruppoLotti> Gruppi { get; set;}

        public bool AlertMedia
        {
            get {
                foreach (GruppoLotti entry in Gruppi)
                {
                    if (entry.AlertMedia)
                        return true;
                }
                return false;
            }
        }

        public decimal Caricato
        {
            get => Gruppi.Sum(o => o.Sum(a => a.Lotto.QuantoDisponibile));
        }

        public decimal Venduto
        {
            get => Gruppi.Sum(o => o.Sum(a => a.Scarichi.Sum(b => b.PesoNetto)));
        }

        public decimal SaldoQ
        {
            get => Caricato - Venduto;
        }

        public decimal SaldoE
        {
            get => Ricavo - Costo;
        }

        public decimal Costo
        {
            get => Gruppi.Sum(o => o.Sum(a => a.Lotto.Imponibile));
        }

        public decimal Ricavo
        {
            get => Gruppi.Sum(o => o.Sum(a => a.Ricavo));
        }

        /// <summary>
        /// Unlike GruppoLotti.Ricarico, a zero Ricavo with a positive Costo is not turned into 0
        /// here: Costo 50 and Ricavo 0 give (0-50)/50*100 = -100.
        /// </summary>
        public decimal Ricarico
        {
            get
            {
                decimal c = Costo;
                decimal v = Venduto;
                if (c > 0)
                    return (((Ricavo - c) / c) * 100.0m);
                else
                    return 0.0m;
            }
        }
        /// <summary>
        /// Ricavo 200 and Costo 150 give (200-150)/200*100 = 25. A Ricavo of zero or below returns
        /// 0.
        /// </summary>
        public decimal Margine
        {
            get
            {
                decimal c = Costo;
                decimal v = Venduto;
                if (Ricavo > 0)
                    return (((Ricavo - c) / Ricavo) * 100.0m);
                else
                    return 0.0m;
            }
        }
        public DateTime UltimoCarico
        {
            get => Gruppi.Max(o => o.Max(a => a.Lotto.DataCreazione));
        }
    }
}
