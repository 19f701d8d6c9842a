/*
 * Two data holders made only of auto-properties. CommonFileInfo describes one item: its image, id,
 * type, path, size, dimensions, and its text, full-text, HTML and rich-edit forms.
 * CommonFormatInfo carries a file count, a path, and text, HTML and QQFormat forms.
 */
using System.Windows;
using System.Windows.Media;

namespace DalleDex
{
    /// <summary>
    /// It defines no equality members, so when used as a dictionary key, as in
    /// DicCheckedInfoCollection, instances match by reference rather than by field values.
    /// </summary>
    public class CommonFileInfo
    {
        public ImageSource Image
        {
            get;
            set;
        }

        public long Id
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as FileTypeEnum.OTHER until set.
        /// </summary>
        public FileTypeEnum FileType
        {
            get;
            set;
        } = FileTypeEnum.OTHER;

        /// <summary>
        /// The string properties start as string.Empty rather than null.
        /// </summary>
        public string FileName
        {
            get;
            set;
        } = string.Empty;

        public string FilePath
        {
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// Size and image dimensions are held as strings, not numbers.
        /// </summary>
        public string FileSize
        {
            get;
            set;
        } = string.Empty;

        public string ImageWidth
        {
            get;
            set;
        } = string.Empty;

        public string ImageHeight
        {
            get;
            set;
        } = string.Empty;

        public string SubImagePath
        {
            get;
            set;
        } = string.Empty;

        public string Text
        {
            get;
            set;
        } = string.Empty;

        public string FullText
        {
            get;
            set;
        } = string.Empty;

        public string Html
        {
            get;
            set;
        } = string.Empty;

        public string UnicodeRichEditFormat
        {
            get;
            set;
        } = string.Empty;
    }

    public class CommonFormatInfo
    {
        public int FileNum
        {
            get;
            set;
        }

        public string FilePath
        {
            get;
            set;
        } = string.Empty;

        public string Text
        {
            get;
            set;
        } = string.Empty;

        public string Html
        {
            get;
            set;
        } = string.Empty;

        public string QQFormat
        {
            get;
            set;
        } = string.Empty;
    }
}
