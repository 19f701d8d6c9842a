/*
 * Extracts plain text from documents through the Windows IFilter COM interface. loadIFilter asks
 * query.dll for the filter registered for a path, unless the native IsGaokun check is true, in
 * which case no filter is loaded. Extract initializes the filter and walks its chunks with
 * GetChunk. It pulls each text chunk with repeated GetText calls into one StringBuilder and
 * releases the COM object at the end. The structs and enums mirror the native layouts that the
 * interface methods marshal, so field order and sizes must stay as they are.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;

namespace FileParser
{
    /// <summary>
    /// The PreserveSig methods return the HRESULT as an int instead of throwing, so callers compare
    /// it with 0; GetValue and BindRegion lack it and turn a failed HRESULT into an exception.
    /// </summary>
    [GuidAttribute("89BCB740-6119-101A-BCB7-00DD010655AF"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFilter
    {
		[PreserveSig]
		int Init([MarshalAs(UnmanagedType.U4)] IFILTER_INIT grfFlags, uint cAttributes, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] FULLPROPSPEC[] aAttributes, ref uint pdwFlags);

		[PreserveSig]
		int GetChunk(out STAT_CHUNK pStat);

		[PreserveSig]
		int GetText(ref uint pcwcBuffer, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder buffer);

		void GetValue(ref System.UIntPtr ppPropValue);
		void BindRegion([MarshalAs(UnmanagedType.Struct)] FILTERREGION origPos, ref System.Guid riid, ref System.UIntPtr ppunk);
	}

	[Flags]
	public enum CHUNKSTATE
	{
        CHUNK_TEXT = 0x1,
        CHUNK_VALUE = 0x2,
        CHUNK_FILTER_OWNED_VALUE = 0x4
	}

    public enum CHUNK_BREAKTYPE
    {
        CHUNK_NO_BREAK = 0,
        CHUNK_EOW = 1,
        CHUNK_EOS = 2,
        CHUNK_EOP = 3,
        CHUNK_EOC = 4
    }

    public enum IFILTER_INIT : uint
	{
        NONE = 0,
        CANON_PARAGRAPHS = 1,
        HARD_LINE_BREAKS = 2,
        CANON_HYPHENS = 4,
        CANON_SPACES = 8,
        APPLY_INDEX_ATTRIBUTES = 16,
        APPLY_CRAWL_ATTRIBUTES = 256,
        APPLY_OTHER_ATTRIBUTES = 32,
        INDEXING_ONLY = 64,
        SEARCH_LINKS = 128,
        FILTER_OWNED_VALUE_OK = 512,
    }

    /// <summary>
    /// The marshaller reads the fields in declaration order, so reordering them would misplace the
    /// flags and break type that Extract tests.
    /// </summary>
    public struct STAT_CHUNK
    {
        [MarshalAs(UnmanagedType.U4)]
        public uint idChunk;
        [MarshalAs(UnmanagedType.U4)]
        public CHUNK_BREAKTYPE breakType;
        [MarshalAs(UnmanagedType.U4)] 
        public CHUNKSTATE flags;
        [MarshalAs(UnmanagedType.U4)]
        public uint locale;
        [MarshalAs(UnmanagedType.Struct)]
        public FULLPROPSPEC attribute;
        [MarshalAs(UnmanagedType.U4)]
        public uint idChunkSource;
        [MarshalAs(UnmanagedType.U4)]
        public uint cwcStartSource;
        [MarshalAs(UnmanagedType.U4)]
        public uint cwcLenSource;
    }

    public struct FILTERREGION
	{
        [MarshalAs(UnmanagedType.U4)]
        public uint idChunk;
        [MarshalAs(UnmanagedType.U4)]
        public uint cwcStart;
        [MarshalAs(UnmanagedType.U4)]
        public uint cwcExtent;
	}
    
    public struct FULLPROPSPEC
	{
        [MarshalAs(UnmanagedType.Struct)]
        public Guid guidPropSet;

        [MarshalAs(UnmanagedType.Struct)]
        public PROPSPEC psProperty;
    }

    public struct PROPSPEC
    {
        [MarshalAs(UnmanagedType.U4)]
        public uint ulKind;

        [MarshalAs(UnmanagedType.U4)]
        public uint propid;

        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr lpwstr;
    }

    public class IFilterParser
    {
        // ppIUnk is [In, Out] as ref means on .NET: Mono hands an interface back through a by-ref parameter only when it is marked [Out].
        [DllImport("query.dll", CharSet = CharSet.Unicode)]
        private static extern int LoadIFilter(string pwcsPath,
            [MarshalAs(UnmanagedType.IUnknown)] object pUnkOuter,
            [In, Out] ref IFilter ppIUnk);

        [DllImport("LibDFSSearch.dll")]
        public static extern bool IsGaokun();

        /// <summary>
        /// This is evaluated once, when the class is first used; if it is true, loadIFilter never
        /// calls LoadIFilter and every file gets a null filter.
        /// </summary>
        private static bool isGaokun = IsGaokun();

        // GetChunk statuses for an embedded object or link that cannot be filtered; the next chunk can still be read.
        private const int FILTER_E_EMBEDDING_UNAVAILABLE = unchecked((int)0x80041707);
        private const int FILTER_E_LINK_UNAVAILABLE = unchecked((int)0x80041708);

        /// <summary>
        /// When isGaokun is false, the filter from LoadIFilter is returned directly, null or not.
        /// An exception from that call is logged and gives null, while errorcode keeps its value.
        /// </summary>
        private static IFilter loadIFilter(string filename, ref int errorcode)
        {
            object pUnkOuter = null;
            IFilter iFilter = null;
            int rc = 0;
            try
            {
                if (!isGaokun)
                {
                    rc = LoadIFilter(filename, pUnkOuter, ref iFilter);
                    return iFilter;
                }
            }
            catch (Exception)
            {
                FileParserLogger.Debug("[DFSSearchSerivce] LoadIFilter fail");
                return null;
            }

            if (rc != (int)ParserReturnCodes.S_OK)
            {
                errorcode = rc;
                FileParserLogger.Debug(string.Format("[DFSSearchSerivce] LoadIFileter error, errCode:{0}", rc));
                return null;
            }

            return iFilter;
        }

        public static bool IsParseable(string filename, ref int errorcode)
        {
            return loadIFilter(filename, ref errorcode) != null;
        }

        /// <summary>
        /// The attribute lets this method's catch blocks also handle corrupted-state exceptions,
        /// such as access violations raised inside native filter code on .NET Framework.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static int Extract(string fullPath, ref string fileText)
        {
            StringBuilder sb = new StringBuilder();
            IFilter iFilter = null;
            fileText = "";
            // default: parse failed.
            int iRet = (int)ParserReturnCodes.E_PARSEFAILED;
            try
            {
                // iRet starts as E_PARSEFAILED and serves as the error slot, so a null filter
                // returns 4 unless loadIFilter stored a native status. Early returns skip the
                // final assignment, so fileText stays empty.
                iFilter = loadIFilter(fullPath, ref iRet);
                if (iFilter == null)
                {
                    return iRet;
                }

                uint nFlags = 0;
                STAT_CHUNK statChunk = new STAT_CHUNK();
                // These flags ask the filter to normalize paragraphs, line breaks, hyphens and
                // spaces, to include attribute chunks and links, and to allow filter-owned values.
                IFILTER_INIT filterInit = IFILTER_INIT.CANON_PARAGRAPHS |
                                          IFILTER_INIT.HARD_LINE_BREAKS |
                                          IFILTER_INIT.CANON_HYPHENS |
                                          IFILTER_INIT.CANON_SPACES |
                                          IFILTER_INIT.APPLY_INDEX_ATTRIBUTES |
                                          IFILTER_INIT.APPLY_CRAWL_ATTRIBUTES |
                                          IFILTER_INIT.APPLY_OTHER_ATTRIBUTES |
                                          IFILTER_INIT.SEARCH_LINKS |
                                          IFILTER_INIT.FILTER_OWNED_VALUE_OK;

                // Init must succeed before any GetChunk call; a non-zero result returns
                // E_PARSEFAILED with empty text.
                if (iFilter.Init(filterInit, 0, null, ref nFlags) != (int)ParserReturnCodes.S_OK)
                {
                    return iRet;
                }

                // Any other non-zero result, including the end-of-chunks status, ends the loop and the
                // method reports S_OK with the text gathered so far; unavailable embeddings and links are skipped.
                int chunkRet;
                while ((chunkRet = iFilter.GetChunk(out statChunk)) == (int)ParserReturnCodes.S_OK
                       || chunkRet == FILTER_E_EMBEDDING_UNAVAILABLE || chunkRet == FILTER_E_LINK_UNAVAILABLE)
                {
                    if (chunkRet != (int)ParserReturnCodes.S_OK)
                    {
                        continue;
                    }
                    // Only chunks whose flags equal CHUNK_TEXT exactly are read, so value chunks
                    // and chunks with combined flags add nothing.
                    if (statChunk.flags == CHUNKSTATE.CHUNK_TEXT)
                    {
                        int textRet;
                        textRet = (int)ParserReturnCodes.S_OK;
                        // Each pass offers a fresh 65536-character buffer, and GetText sets
                        // nBuffer to the count it wrote. Any non-zero result from GetText ends
                        // this inner loop and moves on to the next chunk.
                        while (textRet == (int)ParserReturnCodes.S_OK)
                        {
                            uint nBuffer = 65536;

                            StringBuilder buffer = new StringBuilder((int)nBuffer);
                            textRet = iFilter.GetText(ref nBuffer, buffer);
                            if (nBuffer > (int)ParserReturnCodes.S_OK && buffer.Length > (int)ParserReturnCodes.S_OK)
                            {
                                // "\r\n" goes before each piece read from an end-of-paragraph
                                // chunk once earlier text exists, so the output never starts with
                                // a break.
                                if ((statChunk.breakType == CHUNK_BREAKTYPE.CHUNK_EOP) && sb.Length != 0)
                                {
                                    sb.Append("\r\n");
                                }//if

                                // This takes the smaller of the reported count and the marshalled
                                // string length; for example, 120 reported with a 118-character
                                // string appends 118.
                                sb.Append(buffer.ToString(0, Math.Min((int)nBuffer, buffer.Length)));
                            }//if
                        }//while
                    }//if
                }//while

                // This is reached whenever the chunk loop ends without an exception, even when no
                // text was read, so an empty document gives S_OK and an empty string.
                iRet = (int)ParserReturnCodes.S_OK;
            }
            catch (Exception)
            {
                iRet = (int)ParserReturnCodes.E_PARSEFAILED;
            }
            catch
            {
                iRet = (int)ParserReturnCodes.E_PARSEFAILED;
            }
            finally
            {
                // This runs on every exit, early returns included, so the COM filter is released
                // whether or not extraction succeeded.
                if (iFilter != null)
                    Marshal.ReleaseComObject(iFilter);
            }

            // After a caught exception, text gathered before the failure is still handed back
            // together with E_PARSEFAILED.
            fileText = sb.ToString();
            return iRet;
        }
    }
}
