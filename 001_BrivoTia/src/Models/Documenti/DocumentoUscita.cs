/*
 * Models an outgoing document such as a DDT, an invoice, a credit note or a receipt, serialized
 * with Json.NET on top of DocumentoBase. Taxable amount and VAT come from
 * DocExtensions.GetDettaglioIVA, and GetTotale combines them with Ritenuta or takes them from a
 * Sostituto. AllineaConPesate rebuilds LottiOrdinati from the weighings, and those lots feed Costo
 * and UtileLordo. The accounting properties flip the sign for credit notes, and the display
 * strings are excluded from JSON.
 */
using BrivoTia.Persist;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

using BrivoTia.Util;

using BrivoTia.Services;
using SQLite;
using BrivoTia.Models.Documenti;
using BrivoTia.Views;

namespace BrivoTia.Models.Documenti
{
    [JsonObject] 
    public class DocumentoUscita : DocumentoBase
    {
        public DocumentoUscita()
        {
        }
        [JsonIgnore]
        public override DateTime? DataRiferimento
        {
            get
            {
                // A DDT that no document in AppManager.DDTUscita.ItemsFiltered[3] lists in
                // Riferiti has no reference date and returns null. Any other causale, or a
                // referenced DDT, returns Data.
                if (Causale == CausaleDocumentoUscita.DDT)
                {
                    DocumentoUscita doc = AppManager.DDTUscita.ItemsFiltered[3].FirstOrDefault(o => o.Riferiti.Contains(Id));
                    if (doc == null)
	                    return null;
                }
                return Data;
            }
        }
        public bool ScontrinoFatto { get; set; }

        /// <summary>
        /// True only for a Ricevuta whose receipt is not yet marked as done.
        /// </summary>
        [JsonIgnore]
        public bool ScontrinoDaFare { get => !ScontrinoFatto && Causale == CausaleDocumentoUscita.Ricevuta; }
        
		public Fornitore Cliente { get; set; }
		

        DatiSpedizione _datiSpedizione = new DatiSpedizione();
        public DatiSpedizione DatiSpedizione { get => _datiSpedizione; set => _datiSpedizione = value; }

        public CausaleDocumentoUscita Causale { get; set; }
		
		ObservableCollection<Pesata> _pesate = new ObservableCollection<Pesata>();
        /// <summary>
        /// Replacing the collection raises "Pesate", so bindings to it follow the new one.
        /// </summary>
        public ObservableCollection<Pesata> Pesate { get => _pesate; set { _pesate = value; OnPropertyChanged("Pesate");  } }

		ObservableCollection<LottoOrdinato> _lottiord = new ObservableCollection<LottoOrdinato>();
		/// <summary>
		/// Unlike Pesate, replacing this collection raises no change notification.
		/// </summary>
		public ObservableCollection<LottoOrdinato> LottiOrdinati { get => _lottiord; set => _lottiord = value; }

		public string RiferimentiReso { get; set; }
		public string CausaReso { get; set; }

		[JsonIgnore]
		public string Titolo1 => Cliente?.Text;
		[JsonIgnore]
		public string Descrizione1 => Description;
		[JsonIgnore]
		public string Descrizione2 => $"{System.Enum.GetName(typeof(CausaleDocumentoUscita), Causale).SplitCamelCase()} n° {NumeroDocumento} del {Data:d}\r" + $"Totale: {Totale:c}";
		[JsonIgnore]
		public string Costo1 => $"Totale {Totale:c}";

		/// <summary>
		/// Services count every VAT line, while other documents skip lines at 0 percent. Lines of
		/// 100 at 22% and 50 at 0% give 150 or 100.
		/// </summary>
		protected override decimal GetImponibile()
		{
			if (IsServizio)
				return DocExtensions.GetDettaglioIVA(this).Sum(o=> o.Imponibile);
			else
				return DocExtensions.GetDettaglioIVA(this).Where( o => o.Percentuale > 0).Sum(o=> o.Imponibile);
		}

		DateTime _data_bastarda = new DateTime(2019, 5, 1);
		protected override decimal GetIVA()
		{
            // A customer whose RegimeFiscale is above zero gets a VAT of 0, whatever the lines
            // hold.
            if (Cliente != null && Cliente.RegimeFiscale > 0)
                return 0.0m;
			return DocExtensions.GetDettaglioIVA(this).Sum(o=> o.IVA);
		}

		[JsonIgnore]
		public override string Text { get => $"{Cliente?.Text}"; set { } }

		[JsonIgnore]
		public override string Description { get => $"{System.Enum.GetName(typeof(CausaleDocumentoUscita), Causale).SplitCamelCase()} n° {NumeroDocumento} del {Data:d}\r" + $"Totale: {Totale:c}"; set { } }
		[JsonIgnore]
		public override string RiferimentoString { get => $"{System.Enum.GetName(typeof(CausaleDocumentoUscita), Causale).SplitCamelCase()} n° {NumeroDocumento} del {Data:d}"; }

		/// <summary>
		/// Clears LottiOrdinati and then adds one BinaryClone for each lot of each Pesata, so
		/// repeated calls do not pile up lots. When shipping data exist, NumeroColli becomes the
		/// sum over the lots, and Porto and AspettoEsteriore are overwritten with fixed text.
		/// </summary>
		internal void AllineaConPesate()
		{
			LottiOrdinati.Clear();
			foreach (Pesata peso in Pesate)
			{
				foreach (LottoOrdinato ord in peso.Lotti)
				{
					 LottiOrdinati.Add( Serializzatore<LottoOrdinato>.BinaryClone(ord) );
				}
			}

			if (DatiSpedizione != null)
			{
				DatiSpedizione.NumeroColli = LottiOrdinati.Sum(o => o.NumeroColli);
				DatiSpedizione.Porto = "Franco";
				DatiSpedizione.AspettoEsteriore = "Beni a vista";
			}
		}

		/// <summary>
		/// When a Sostituto is set, the total is its Totale minus its Ritenuta. Otherwise documents
		/// dated from _data_bastarda onward leave out CostiAccessori and earlier ones add it.
		/// Services use the Imponibile and IVA properties, and other documents recompute through
		/// GetImponibile and GetIVA.
		/// </summary>
		protected override decimal GetTotale()
		{
			if (Sostituto != null)
				return Sostituto.Totale - Sostituto.Ritenuta;
			if (Data >= _data_bastarda)
			{
				if (IsServizio)
					return Imponibile + IVA - Ritenuta;
				else
					return GetImponibile() + GetIVA()- Ritenuta;
			}
			else
			{
				if (IsServizio)
					return Imponibile + IVA + CostiAccessori - Ritenuta;
				else
					return GetImponibile() + GetIVA() + CostiAccessori - Ritenuta;
			}
		}

		/// <summary>
		/// Reads here always return 0, while assignments still reach the base property.
		/// </summary>
		public override decimal CostiAccessori 
		{ 
			get 
			{
				return 0.0m;
			}
			set
			{
				base.CostiAccessori = value;
			}
		}

		/// <summary>
		/// Credit notes are booked negated: a Totale of 122 becomes -122.
		/// </summary>
		[JsonIgnore]
		public decimal ImponibileContabile => Causale == CausaleDocumentoUscita.NotaCredito ? -Imponibile : Imponibile;
		[JsonIgnore]
		public decimal IVAContabile => Causale == CausaleDocumentoUscita.NotaCredito ? -IVA : IVA;
		[JsonIgnore]
		public decimal TotaleContabile => Causale == CausaleDocumentoUscita.NotaCredito ? -Totale : Totale;

		bool _pagato;
		public bool Pagato 
		{ 
			get => _pagato; 
			set 
			{
				if (_pagato != value)
				{
					_pagato = value; 
                    OnPropertyChanged("Pagato");
                } 
			}
		}

		/// <summary>
		/// Imponibile minus Costo. An imponibile of 200 with one lot costing 3 per unit over 40 net
		/// gives 80.
		/// </summary>
		[JsonIgnore]
		public decimal UtileLordo
		{
            get
            {
                return Imponibile - LottiOrdinati.Sum(o => o.Lotto.Costo * o.Netto);
            }
        }
		[JsonIgnore]
		public decimal Costo
		{
			get
			{
				return LottiOrdinati.Sum (o => o.Lotto.Costo * o.Netto);
			}
		}
	}
}
