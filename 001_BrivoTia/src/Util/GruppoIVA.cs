/*
 * A list of RiepilogoIVA rows that also carries header values (Data, Numero, Causale, Cliente) and
 * contabile totals. The totals are set directly and are not computed from the rows.
 */
using System;
using System.Collections.Generic;

namespace BrivoTia.Util
{
    public class GruppoIVA : List<RiepilogoIVA>
    {
        public DateTime Data { get; set; }
        public string Numero { get; set; }
        public string Causale { get; set; }
        public string Cliente { get; set; }
        public decimal ImponibileContabile { get; set; }
        public decimal IVAContabile { get; set; }
        public decimal CauzioneContabile { get; set; }
        public decimal Accessori {get;set;}
        public decimal TotaleContabile { get; set;}
    }
}
