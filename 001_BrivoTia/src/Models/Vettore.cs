/*
 * Models a carrier as a Fornitore that also has a registration number. Its Description combines
 * the name, an address block from Detto and, when present, the registration line.
 */
namespace BrivoTia.Models
{
    public class Vettore : Fornitore
    {
        public Vettore()
        {
        }

        public string IscrizioneAlbo { get; set; }
        public override string Description
        {
            get
            {
                // The placeholders put the registration text before the carriage return and the
                // address after it, giving "Name Iscrizione Albo: X" followed by a carriage return
                // and the Detto block. Writes are ignored.
                return string.Format("{0} {2}\r{1}", Nome, Detto,
                    string.IsNullOrEmpty(IscrizioneAlbo) ? "" : "Iscrizione Albo: " + IscrizioneAlbo);
            }

            set
            {

            }
        }

        public string Detto
        {
            get
            {
                return string.Format("{0} {1} {2} ({3})\r{4}", Indirizzo, Citta,
                   CAP, Provincia, Nota);
            }
        }
    }
}
