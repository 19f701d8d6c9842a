/*
 * Routes a file to text extractors chosen by its extension, behind a lock-guarded shared instance.
 * The constructor fills a table that maps each lowercase extension to an ordered list of parser
 * delegates. ExtractTextFromFile looks up that list and calls each entry in turn until one reports
 * S_OK. Legacy Office and Open XML formats go to the IFilter parser, and PDF goes to the PDF
 * parser.
 */
using System.Collections.Generic;
using System.IO;
using System;

namespace FileParser
{
    // 解析返回码
    [Flags]
    public enum ParserReturnCodes
    {
        S_OK = 0, 
        E_FILETYPENOTSUPPORT = 3, 
        E_PARSEFAILED = 4
    }

    /// <summary>
    /// Every parser fills fileText through the ref argument and returns a ParserReturnCodes value
    /// as an int.
    /// </summary>
    internal delegate int FileParser(string fullPath, ref string fileText);

    public class FileParserMgr
    {
        private static FileParserMgr _m_FileParserMgr;
        private static readonly Object locker = new Object();
        
        public static FileParserMgr GetInstance()
        {
            lock(locker)
            {
                if (_m_FileParserMgr == null)
                {
                    _m_FileParserMgr = new FileParserMgr();
                }
            }
            return _m_FileParserMgr;
        }

        /// <summary>
        /// Keys must be lowercase with a leading dot, because lookups use the lowercased result of
        /// Path.GetExtension.
        /// </summary>
        private Dictionary<string, List<FileParser>> parserMapping = new Dictionary<string, List<FileParser>>();

        public FileParserMgr()
        {
            List<FileParser> filterParserList = new List<FileParser>();
            filterParserList.Add(IFilterParser.Extract);
            parserMapping.Add(".doc", filterParserList);
            parserMapping.Add(".ppt", filterParserList);
            parserMapping.Add(".xls", filterParserList);

            List<FileParser> openxmlParserList = new List<FileParser>();
            openxmlParserList.Add(IFilterParser.Extract);
            parserMapping.Add(".docx", openxmlParserList);

            List<FileParser> xlsxParserList = new List<FileParser>();
            xlsxParserList.Add(IFilterParser.Extract);
            parserMapping.Add(".xlsx", xlsxParserList);

            List<FileParser> pptxParserList = new List<FileParser>();
            pptxParserList.Add(IFilterParser.Extract);
            parserMapping.Add(".pptx", pptxParserList);

            List<FileParser> pdfParserList = new List<FileParser>();
            pdfParserList.Add(PdfParser.Extract);
            parserMapping.Add(".pdf", pdfParserList);
        }

        public int ExtractTextFromFile(string fullPath, out string fileText)
        {
            int iRet = (int)ParserReturnCodes.S_OK;
            fileText = "";

            try
            {
                // A path with no extension gives an empty string, which has no entry, so the
                // result is E_FILETYPENOTSUPPORT; "C:\a\Report.PDF" becomes ".pdf" and goes to
                // PdfParser.
                string extension = Path.GetExtension(fullPath).ToLower();
                if (!parserMapping.ContainsKey(extension))
                {
                    return (int)ParserReturnCodes.E_FILETYPENOTSUPPORT;
                }

                List<FileParser> parserList = parserMapping[extension];
                // If every parser in the list fails, the code from the last one is returned along
                // with whatever text it left.
                foreach (FileParser fileParser in parserList)
                {
                    iRet = fileParser(fullPath, ref fileText);
                    if (iRet == (int)ParserReturnCodes.S_OK)
                    {
                        break;
                    }
                }
            }
            catch(Exception)
            {
                // Any exception is reported as E_PARSEFAILED, including the one a null path raises
                // at ToLower and those a parser lets escape.
                iRet = (int)ParserReturnCodes.E_PARSEFAILED;
            }

            return iRet;
        }
    }
}
