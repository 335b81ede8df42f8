/*
 * Groups Stock entries and derives display strings and totals from them, recomputing each property
 * on every read. Article code, description and Categoria come from the first stock's Lotto alone,
 * and an empty group gives empty strings or null for them. Quantities sum Lotto.QuantoDisponibile
 * and each stock's Scarichi PesoNetto. Money sums Lotto.Imponibile as Costo and Stock.Ricavo as
 * Ricavo, and the percentage properties are built from those two sums.
 */
using BrivoTia.Models;
using BrivoTia.Models.Listino;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivoTia.Util
{
    public class GruppoLotti : List<Stock>
    {
        public string CodiceArticolo
        {
            get
            {
                // Only the first entry is read. An empty group returns an empty string instead of
                // failing on this[0].
                if (Count > 0) return this[0].Lotto.CodiceArticolo;
                else return "";
            }
        }

        public string DescrizioneArticolo
        {
            get
            {
                if (Count > 0) return this[0].Lotto.DescArticolo;
                else return "";
            }
        }

        public decimal PezziResidui
        {
            get => this.Sum(o => o.PezziResidui);
        }

        public decimal PesoResiduo
        {
            get => this.Sum(o => o.PesoResiduo);
        }

        public Categoria Categoria
        {
            get
            {
                if (this.Count == 0) return null;
                else
                {
                    // Resolves the product through AppManager.Prodotti by the first lot's
                    // IdArticolo. When no product matches, the result is null instead of a
                    // Categoria.
                    Prodotto ar = AppManager.Prodotti.GetItem(this[0].Lotto.IdArticolo);
                    if (ar == null)
                        return null;
                    else
                        return ar.Categoria;
                }
            }
        }

        public bool AlertMedia
        {
            get
            {
                // Returns true as soon as any stock is flagged. An empty group gives false.
                foreach (Stock item in this)
                {
                    if (item.AlertMedia)
                        return true;
                }
                return false;
            }
        }
        public DateTime Data { get; set; }
        public string Text
        {
            get => CodiceArticolo;
        }

        public string Description
        {
            get => DescrizioneArticolo;
        }

        public string Titolo1
        {
            get
            {
                return $"{CodiceArticolo} - {DescrizioneArticolo}";
            }
        }

        public string Titolo2
        {
            get
            {
                return $"Numero lotti: {Count}";
            }
        }

        public string Dettaglio2
        {
            get
            {
                // The n0 format uses group separators and no decimals, so a PezziResidui of 1234.6
                // shows as 1,235 under an English culture.
                return $"Disponibilità online: {PezziResidui:n0}";
            }
        }

        public string Dettaglio1
        {
            get
            {
                return $"Quantità residua: {PesoResiduo:n0}";
            }
        }

        public string Costi1
        {
            get
            {
                // The c format shows the sum as currency in the current culture.
                return $"Ricavo: {this.Sum(o => o.Ricavo):c}";
            }
        }

        public string Costi2
        {
            get
            {
                return $"Costo: {this.Sum(o => o.Lotto.Imponibile):c}";
            }
        }

        public decimal SaldoQ
        {
            // Caricato 100 minus Venduto 30 gives 70.
            get => Caricato - Venduto;
        }

        public decimal SaldoE
        {
            get => Ricavo - Costo;
        }

        public decimal Caricato
        {
            get => this.Sum(a => a.Lotto.QuantoDisponibile);
        }

        public decimal Venduto
        {
            get => this.Sum(a => a.Scarichi.Sum(b => b.PesoNetto));
        }

        public decimal Costo
        {
            get => this.Sum(a => a.Lotto.Imponibile);
        }
        public decimal Ricavo
        {
            get => this.Sum(a => a.Ricavo);
        }
        public decimal Ricarico
        {
            get
            {
                // Gives a percentage over cost: Costo 80 and Ricavo 100 give (100-80)/80*100 = 25.
                // A zero Ricavo, or a Costo of zero or below, returns 0, which also prevents a
                // division by zero.
                decimal c = Costo;
                decimal r = Ricavo;
                if (r == 0.0m)
                    return 0.0m;
                else
                {
                    if (c > 0)
                        return (((r - c) / c) * 100.0m);
                    else
                        return 0.0m;
                }
            }
        }
        public decimal Margine
        {
            get
            {
                // Gives a percentage of Ricavo: Costo 80 and Ricavo 100 give (100-80)/100*100 =
                // 20, and Costo 0 gives 100. A Ricavo of zero or below returns 0.
                decimal c = Costo;
                if (Ricavo > 0)
                    return (((Ricavo - c) / Ricavo) * 100.0m);
                else
                    return 0.0m;
            }
        }
    }
}
