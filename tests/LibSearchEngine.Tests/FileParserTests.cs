using System;
using System.IO;
using FileParser;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;
using Xunit.Abstractions;

namespace LibSearchEngine.Tests
{
    public class FileParserTests
    {
        private readonly ITestOutputHelper output;

        public FileParserTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        [Fact]
        public void ExtractTextFromFile_Pdf_ReturnsPageText()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfPageBuilder page = builder.AddPage(PageSize.A4);
            page.AddText("Quarterly budget report", 12, new PdfPoint(25, 700), builder.AddStandard14Font(Standard14Font.Helvetica));
            File.WriteAllBytes(path, builder.Build());

            int rc = FileParserMgr.GetInstance().ExtractTextFromFile(path, out string text);
            File.Delete(path);
            output.WriteLine("rc={0} text={1}", rc, text);

            Assert.Equal((int)ParserReturnCodes.S_OK, rc);
            Assert.Contains("Quarterly budget report", text);
        }

        [Theory]
        [InlineData(".txt", ParserReturnCodes.E_FILETYPENOTSUPPORT)]
        [InlineData(".docx", ParserReturnCodes.E_PARSEFAILED)]
        public void ExtractTextFromFile_FileWithoutParser_ReturnsCodeAndNoText(string extension, ParserReturnCodes expected)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllText(path, "plain text");

            int rc = FileParserMgr.GetInstance().ExtractTextFromFile(path, out string text);
            File.Delete(path);

            Assert.Equal((int)expected, rc);
            Assert.Equal("", text);
        }
    }
}
