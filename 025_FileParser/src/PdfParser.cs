/*
 * Extracts text from a PDF with the PdfPig library, reading pages one at a time in content order
 * and reporting success only when some text came out.
 */
using System;
using UglyToad.PdfPig;
using System.Text;
using System.IO;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace FileParser
{
    public class PdfParser
    {
        public static int Extract(string fullPath, ref string fileText)
        {
            StringBuilder sb = new StringBuilder();
            fileText = "";
            // default: parse failed.
            int iRet = (int)ParserReturnCodes.E_PARSEFAILED;

            // A missing or empty path returns E_PARSEFAILED without opening anything. Errors from
            // opening or parsing the document itself are not caught here and reach the caller's
            // catch.
            if (string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath))
            {
                return iRet;
            }

            // Sharing read, write and delete lets the file be read while another process still has
            // it open.
            using (Stream inputStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite | FileShare.Delete))
            {
                ParsingOptions oOptions = new ParsingOptions();
                oOptions.UseLenientParsing = false;
                using (PdfDocument document = PdfDocument.Open(inputStream, oOptions))
                {
                    var numOfPages = document.NumberOfPages;
                    //NOTE: PdfPig load pages material，if it's a empty page will throw exception
                    for (int i = 1; i <= numOfPages; ++i)
                    {
                        // Page numbers run from 1 to the page count. A page that throws is logged
                        // and skipped, so one bad page does not lose the text of the others.
                        try
                        {
                            Page page = document.GetPage(i);
                            sb.Append(ContentOrderTextExtractor.GetText(page, true));
                        }
                        catch(Exception)
                        {
                            FileParserLogger.Debug("[DFSSearchSerivce] PdfParser Extract error" + string.Format(" in page:{0} of file:{1}", i, fullPath ));
                        } 
                    }
                }
            }

            // Any text at all counts as success, and embedded NUL characters are turned into
            // spaces before the text is returned.
            if((int)sb.Length > 0)
            {
                iRet = (int)ParserReturnCodes.S_OK;
                fileText = sb.ToString().Replace("\0" ," ");
            }
            else
            {
                iRet = (int)ParserReturnCodes.E_PARSEFAILED;
            }

            return iRet;
        }
    }
}
