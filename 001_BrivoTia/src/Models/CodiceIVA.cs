/*
 * VAT code record whose Text and Description map to Codice and Descrizione.
 */
using System;

namespace BrivoTia.Models
{
    public class CodiceIVA:Item
    {
        public string Codice { get; set; }
        public string Descrizione { get; set; }//descrizione IVA 
        public decimal PercentualeIVA { get; set; }

        public override string Text { get => Codice; set => Codice = value; }
        public override string Description { get => Descrizione; set => Descrizione = value; }

        /// <summary>
        /// Codes are left-padded with zeros to six characters, so 4 sorts before 22 (000004 against
        /// 000022). Other item types compare as equal.
        /// </summary>
        public override int CompareTo(Item item)
        {
            if (item is CodiceIVA)
                return Codice.PadLeft(6, '0').CompareTo(((CodiceIVA)item).Codice.PadLeft(6, '0'));
            else
                return 0;
        }
    }
}
