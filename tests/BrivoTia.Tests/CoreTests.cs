/*
 * Checks the app's model and helper code directly: a lot's serialization and cloning, string
 * helpers, reading amounts back per culture, an arrival's lot ids and a document's text. None of
 * these tests takes the shared app fixture or attaches the main loop, so they run on plain objects
 * without the backend.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using BrivoTia;
using BrivoTia.Converters;
using BrivoTia.Models;
using BrivoTia.Models.Documenti;
using Xunit;

namespace BrivoTia.Tests
{
    public class CoreTests
    {
        [Fact]
        public void SerializerRoundTripKeepsALotAndItsNestedObjects()
        {
            var lotto = new Lotto
            {
                Id = Guid.NewGuid().ToString(),
                BarCode = "2024.00042",
                Descrizione = "Taglia:M ",
                DataCreazione = new DateTime(2024, 3, 5),
                Colli = 7,
                Prezzo = 12.5m,
                LottoCode = 42,
                CodiceIVA = new CodiceIVA { Codice = "22", Descrizione = "IVA 22%", PercentualeIVA = 22m },
            };

            // The round trip goes through a byte array; back.Codice is expected to equal what was
            // set as BarCode, not a separate field.
            var bytes = Serializzatore<Lotto>.Serializza(lotto, true);
            var back = Serializzatore<Lotto>.Deserializza(bytes, true);

            Assert.Equal(lotto.Id, back.Id);
            Assert.Equal("2024.00042", back.Codice);
            Assert.Equal(7, back.Colli);
            Assert.Equal(12.5m, back.Prezzo);
            Assert.Equal(22m, back.CodiceIVA.PercentualeIVA);
            Assert.Equal("IVA 22%", back.CodiceIVA.Descrizione);

            // The clone must copy nested objects too: changing the clone's VAT description leaves
            // the original's description unchanged.
            var clone = lotto.BinaryClone();
            clone.CodiceIVA.Descrizione = "changed";
            Assert.Equal("IVA 22%", lotto.CodiceIVA.Descrizione);
        }

        [Fact]
        public void StringExtensionsRules()
        {
            // Tags and the trailing newline are dropped while the space before the closing tag
            // stays, entities are decoded, and null comes back as null.
            Assert.Equal("Taglia:M Colore:Rosso ", "<p>Taglia:M Colore:Rosso </p>\n".Strip());
            Assert.Equal("A & B", "A &amp; B".Strip());
            Assert.Null(((string)null).Strip());

            // Capital runs stay together: "DDTAcquisto" splits only before "Acquisto", and a word
            // of capitals alone is left whole.
            Assert.Equal("Fattura Differita", "FatturaDifferita".SplitCamelCase());
            Assert.Equal("DDT Acquisto", "DDTAcquisto".SplitCamelCase());
            Assert.Equal("DDT", "DDT".SplitCamelCase());

            Assert.Equal("S, M, L", StringExtensions.Lista(new List<string> { "S", "M", "L" }));
        }

        [Fact]
        public void AmountsAreReadBackInTheCurrentCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            // The culture is restored in finally, so a failing assertion cannot leave this thread
            // in en-US or it-IT.
            try
            {
                var converter = new CurrencyConverter();
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                Assert.Equal(12.50m, converter.ConvertBack("$12.50", typeof(decimal), null, CultureInfo.CurrentCulture));
                CultureInfo.CurrentCulture = new CultureInfo("it-IT");
                // Under it-IT the same digits written with a point are still expected to read back
                // as 12.50.
                Assert.Equal(12.50m, converter.ConvertBack("12.50", typeof(decimal), null, CultureInfo.CurrentCulture));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AnArrivalKeepsItsLotIds()
        {
            var arrivo = new Arrivo();
            var lotto = new Lotto { Id = "L1" };
            arrivo.Lotti = new ObservableCollection<Lotto> { lotto };
            // IdLotti follows the Lotti collection, including lots added after the collection was
            // assigned.
            Assert.Equal(new[] { "L1" }, arrivo.IdLotti);
            arrivo.Lotti.Add(new Lotto { Id = "L2" });
            Assert.Equal(new[] { "L1", "L2" }, arrivo.IdLotti);

            arrivo = new Arrivo();
            // A new arrival starts with an empty lot list, not null, and setting IdLotti is read
            // back as given.
            Assert.Empty(arrivo.Lotti);
            arrivo.IdLotti = new List<string> { "L3" };
            Assert.Equal(new[] { "L3" }, arrivo.IdLotti);
        }

        [Fact]
        public void ADocumentWithoutCustomerHasAnEmptyText()
        {
            var doc = new DocumentoUscita();
            // With no customer, Text is the empty string while Titolo1 stays null.
            Assert.Equal("", doc.Text);
            Assert.Null(doc.Titolo1);
        }
    }
}
