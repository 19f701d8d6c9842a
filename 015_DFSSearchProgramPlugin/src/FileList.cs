/*
 * Plain property bag that Recent fills with a file's UTC last-write time, its full path twice and
 * its extension.
 */
using System;

namespace DFSSearchProgramPlugin
{
    public class FileList
    {
        public DateTime ModifyDate { get; set; }
        public string FullFilePath { get; set; }
        public string TargetFilePath { get; set; }
        public string FileType { get; set; }
    }
}
