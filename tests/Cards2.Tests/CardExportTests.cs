/*
 * For each card's GetCards class, checks that it lives in the named assembly. It also checks that
 * it carries exactly one Export for IGetCards and one ExportMetadata, and that this metadata is
 * named "cardId" and holds the id the container expects.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using NS_CardTools;
using Xunit;

namespace Cards2.Tests
{
    /// <summary>
    /// Each card assembly exports IGetCards under the card id the container (045) keeps for that assembly name.
    /// </summary>
    public class CardExportTests
    {
        [Theory]
        [InlineData(typeof(NS_CardExpress.GetCards), "DllCardExpress", "BUILTIN_LOGISTICS")]
        [InlineData(typeof(NS_CardAgenda.GetCards), "DllCardAgenda", "Cloud_calendar")]
        [InlineData(typeof(NS_CardWeather.GetCards), "DllCardWeather", "BUILTIN_WEATHER")]
        [InlineData(typeof(DllCardHotTopic.GetCards), "DllCardHotTopic", "Intelligent_topsearch_pc")]
        public void GetCards_IsExportedWithTheContainersCardId(Type getCards, string assembly, string cardId)
        {
            // Single throws when the attribute is absent or repeated, which fails the case.
            ExportAttribute export = getCards.GetCustomAttributes(typeof(ExportAttribute), false).Cast<ExportAttribute>().Single();
            ExportMetadataAttribute metadata = getCards.GetCustomAttributes(typeof(ExportMetadataAttribute), false).Cast<ExportMetadataAttribute>().Single();

            Assert.Equal(typeof(IGetCards), export.ContractType);
            // Compares the assembly's simple name, without version or culture.
            Assert.Equal(assembly, getCards.Assembly.GetName().Name);
            Assert.Equal("cardId", metadata.Name);
            Assert.Equal(cardId, metadata.Value);
        }
    }
}
