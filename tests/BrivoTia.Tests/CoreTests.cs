using System;
using System.Collections.Generic;
using BrivoTia;
using BrivoTia.Models;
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

            var bytes = Serializzatore<Lotto>.Serializza(lotto, true);
            var back = Serializzatore<Lotto>.Deserializza(bytes, true);

            Assert.Equal(lotto.Id, back.Id);
            Assert.Equal("2024.00042", back.Codice);
            Assert.Equal(7, back.Colli);
            Assert.Equal(12.5m, back.Prezzo);
            Assert.Equal(22m, back.CodiceIVA.PercentualeIVA);
            Assert.Equal("IVA 22%", back.CodiceIVA.Descrizione);

            var clone = lotto.BinaryClone();
            clone.CodiceIVA.Descrizione = "changed";
            Assert.Equal("IVA 22%", lotto.CodiceIVA.Descrizione);
        }

        [Fact]
        public void StringExtensionsRules()
        {
            Assert.Equal("Taglia:M Colore:Rosso ", "<p>Taglia:M Colore:Rosso </p>\n".Strip());
            Assert.Equal("A & B", "A &amp; B".Strip());
            Assert.Null(((string)null).Strip());

            Assert.Equal("Fattura Differita", "FatturaDifferita".SplitCamelCase());
            Assert.Equal("DDT Acquisto", "DDTAcquisto".SplitCamelCase());
            Assert.Equal("DDT", "DDT".SplitCamelCase());

            Assert.Equal("S, M, L", StringExtensions.Lista(new List<string> { "S", "M", "L" }));
        }
    }
}
