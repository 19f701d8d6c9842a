using System.Runtime.InteropServices;

namespace DalleDex.Common
{
    /// <summary>
    /// What a drag out of the station offers: files as a '|'-terminated path list, text, HTML and the chat
    /// rich-edit format, each with its count.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DragDropParam
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string allFilePath;
        public int fileNum;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string text;
        public int textNum;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string html;
        public int htmlNum;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string qqFormat;
        public int qqFormatNum;
    }
}
