/*
 * Writes real files to the temp folder and passes each one to FileParserMgr's singleton: a
 * one-line PDF built with PdfPig, minimal docx and xlsx zips that hold a single XML part, and
 * plain text saved under a .txt or .docx name. Each test checks the integer return code against
 * ParserReturnCodes and the extracted text, and logs both to the test output.
 */
using System;
using System.IO;
using System.IO.Compression;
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
            // A GUID file name keeps runs and cases from colliding; the extension alone picks the
            // parser.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfPageBuilder page = builder.AddPage(PageSize.A4);
            // A standard-14 font needs no embedded font file; the text sits near the top of an A4
            // page.
            page.AddText("Quarterly budget report", 12, new PdfPoint(25, 700), builder.AddStandard14Font(Standard14Font.Helvetica));
            File.WriteAllBytes(path, builder.Build());

            int rc = FileParserMgr.GetInstance().ExtractTextFromFile(path, out string text);
            // Deleted before the asserts, so a failed assertion does not leave the file behind.
            File.Delete(path);
            output.WriteLine("rc={0} text={1}", rc, text);

            Assert.Equal((int)ParserReturnCodes.S_OK, rc);
            // Only containment is checked, so surrounding whitespace or line breaks from PDF
            // extraction do not matter.
            Assert.Contains("Quarterly budget report", text);
        }

        /// <summary>
        /// Each zip holds only the one text part. The docx case shows runs in a paragraph joined as
        /// is, paragraphs separated by CRLF, an empty &lt;w:p/&gt; adding nothing, and &amp;amp;
        /// decoded. The xlsx case shows each shared string on its own line, with its rich-text runs
        /// joined.
        /// </summary>
        [Theory]
        [InlineData(".docx", "word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body>" +
            "<w:p><w:r><w:t>Minutes of the</w:t></w:r><w:r><w:t xml:space=\"preserve\"> harbour committee</w:t></w:r></w:p><w:p/>" +
            "<w:p><w:r><w:t>Fish &amp; chips</w:t></w:r></w:p></w:body></w:document>", "Minutes of the harbour committee\r\nFish & chips")]
        [InlineData(".xlsx", "xl/sharedStrings.xml", "<sst xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" count=\"2\">" +
            "<si><t>Budget</t></si><si><r><t>年度</t></r><r><t>预算</t></r></si></sst>", "Budget\r\n年度预算")]
        public void ExtractTextFromFile_OfficeDocument_ReturnsItsText(string extension, string part, string xml, string expected)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            // Disposing the writer and then the zip finishes the archive on disk before the parser
            // opens it.
            using (var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry(part).Open()))
            {
                writer.Write(xml);
            }

            int rc = FileParserMgr.GetInstance().ExtractTextFromFile(path, out string text);
            File.Delete(path);
            output.WriteLine("rc={0} text={1}", rc, text);

            Assert.Equal((int)ParserReturnCodes.S_OK, rc);
            Assert.Equal(expected, text);
        }

        /// <summary>
        /// A .txt file has no parser at all, while a .docx holding plain text is not a zip and
        /// fails to parse. In both cases the out text must be "" rather than null.
        /// </summary>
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
