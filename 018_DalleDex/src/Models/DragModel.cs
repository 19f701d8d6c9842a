/*
 * Plain data holder for one drag: mode, result and device type as integers, an error code, item
 * counts by kind, and file type and size as text that start empty.
 */
namespace TransferStation.Models
{
    public class DragModel
    {
        public int OpMode { get; set; }

        public int result { get; set; }

        public int deviceType { get; set; }

        public int ErrorCode { get; set; }

        public int TotalNum { get; set; }

        public int TextNum { get; set; }

        public int ImageNum { get; set; }

        public int ImageAndTextNum { get; set; }

        public int FolderNum { get; set; }

        public int FileNum { get; set; }

        public string FileType { get; set; } = string.Empty;

        public string FileSize { get; set; } = string.Empty;
    }
}
