/*
 * Turns an array of received paths into CommonFileInfo records, stores them through
 * ContentSaveHelper, and formats sizes, thumbnails and stored content for them. CreateHtmlInfo and
 * CreateNonHtmlInfo are the entry points. Both skip the last entry of the path array and read text
 * files, then pass the records to SaveRecieveHTML, SaveRecieveText or SaveRecieveFile, which
 * insert table rows and copy the returned database ids onto the records. Image paths go through
 * GetImageThumbnailByPath, GetClipImageSize and ScaleAndClipImage, and SaveThumbnail then writes
 * the results as PNG files into the save directory. Stored HTML is protected per Windows user with
 * DPAPI on a background thread, and plain text is written the same way without protection.
 */
using System;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Web;
using System.Threading;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace DalleDex.Common
{
    /// <summary>
    /// Holds only static helpers and constants, so there is no per-instance state; the only shared
    /// state is what the ContentSaveHelper and IPCHelper singletons hold, reached through
    /// GetInstance.
    /// </summary>
    class CommonTools
    {
        /// <summary>
        /// Binary size steps used for formatting and parsing: a kilobyte is 1024 bytes, SIZE_MB is
        /// 1024 squared and SIZE_GB is 1024 cubed; SIZE_UNIT and SIZE_KB hold the same value.
        /// </summary>
        public const double SIZE_UNIT = 1024;
        public const double SIZE_BYTE = 1;
        public const double SIZE_KB = 1024;
        public const double SIZE_MB = 1048576; //1024*1024
        public const double SIZE_GB = 1073741824; //1024*1024*1024
        /// <summary>
        /// Upper bound of 10 MB that IsExceedSize applies to the combined byte count of all
        /// records, whatever their type.
        /// </summary>
        public const int MAXTEXTSIZE = 10485760;//10*1024*1024
        public const int INT_ONEHUNDRED = 100;
        /// <summary>
        /// Scale factor for keeping two decimals: SizeToStr and SizeToFormat multiply by 100, cast
        /// to int to drop the rest, then divide by 100 again.
        /// </summary>
        public const double DOUBLE_ONEHUNDRED = 100.0;
        /// <summary>
        /// GetClipImageSize keeps this width-to-height ratio for its crop; since both values are 48
        /// the crops come out square, and images no larger than 48 by 48 are kept whole.
        /// </summary>
        public const float BASIC_WIDTH = 48;
        public const float BASIC_HEIGHT = 48;
        /// <summary>
        /// Longest preview SetTextInfo stores in Text, counted in characters after whitespace is
        /// collapsed; FullText keeps the whole string.
        /// </summary>
        public const int MAX_TEXT_LEN = 128;
        /// <summary>
        /// Divisor for finding the center line when a crop is centered on the image.
        /// </summary>
        public const int HALF_VALUE = 2;
        /// <summary>
        /// A crop at most 100 pixels in width or height is cloned at its own size; only a larger
        /// one is scaled down to 100 by 100.
        /// </summary>
        public const int MAX_THUMBNAIL_WIDTH = 100;
        public const int MAX_THUMBNAIL_HEIGHT = 100;

        /// <summary>
        /// Adds up the byte length of every file below the folder, breadth-first. directoryInfoList
        /// works as a queue: the folder at index 0 is read, its subfolders are appended at the end,
        /// and then it is removed. Returns 0 when the folder cannot be opened. A folder that throws
        /// while being listed is logged and skipped together with all of its subfolders, because
        /// none of them were queued.
        /// </summary>
        public static double GetFolderSize(string fileFullName)
        {
            Logger.Debug("GetFolderSize enter");
            double ret = 0;
            List<DirectoryInfo> directoryInfoList = new List<DirectoryInfo>();
            try
            {
                // DirectoryInfo does not check that the folder exists, so a missing path gets past
                // this point and fails only on GetFiles in the loop; that error is caught and the
                // result stays 0.
                DirectoryInfo directoryInfo = new DirectoryInfo(fileFullName);
                if (directoryInfo == null)
                {
                    Logger.Error("[TransferStation] new directory info failed");
                    return ret;
                }
                directoryInfoList.Add(directoryInfo);
            }
            catch
            {
                Logger.Error("[TransferStation] directoryInfo creation catch an error");
                return ret;
            }

            while (directoryInfoList.Count > 0)
            {
                try
                {
                    // Files and subfolders are both listed before anything is added, so if either
                    // call throws, none of this folder's files are counted.
                    FileInfo[] fileInfoList = directoryInfoList[0].GetFiles();
                    DirectoryInfo[] directoryInfos = directoryInfoList[0].GetDirectories();
                    if (directoryInfos.Length > 0)
                    {
                        directoryInfoList.AddRange(directoryInfos);
                    }
                    foreach (FileInfo item in fileInfoList)
                    {
                        ret += item.Length;
                    }
                }
                catch
                {
                    Logger.Error("[TransferStation] calc folder size failed");
                }
                // The removal sits outside the try, so a folder that failed is still dropped
                // instead of being read again.
                directoryInfoList.RemoveAt(0);
            }
            return ret;
        }

        /// <summary>
        /// Returns the size of a file or of a whole folder as text; a path that is neither gives 0,
        /// shown as "0 Byte", or "0B" when dfxReport is set. With dfxReport the compact rounded
        /// format of SizeToDfxStr replaces the two-decimal one.
        /// </summary>
        public static string GetFileSize(string fileFullName, bool dfxReport = false)
        {
            double ret = 0;
            if (File.Exists(fileFullName))
            {
                try
                {
                    ret = new FileInfo(fileFullName).Length;
                }
                catch(Exception e)
                {
                    Logger.Error("[TransferStation]get file length fail. result:" + e.HResult);
                    Logger.Debug("[TransferStation]get file length fail. error:" + e.Message);
                }
            }
            else if (Directory.Exists(fileFullName))
            {
                ret = GetFolderSize(fileFullName);
            }
            string str = SizeToStr(ret);
            if (dfxReport)
            {
                str = SizeToDfxStr(ret);
            }
            return str;
        }

        /// <summary>
        /// Builds one compact size per path, in input order, each followed by a semicolon, so two
        /// entries give something like "12K;3M;" with a trailing separator. A missing path or a
        /// failed length read adds "0B;".
        /// </summary>
        public static string GetDfxFilesSize(List<string> listFileFullName)
        {
            string ret = "";
            foreach (var fileFullName in listFileFullName)
            {
                double size = 0;
                if (File.Exists(fileFullName))
                {
                    try
                    {
                        size = new FileInfo(fileFullName).Length;
                    }
                    catch(Exception e)
                    {
                        Logger.Error("[TransferStation]get file length fail. result:" + e.HResult);
                        Logger.Debug("[TransferStation]get file length fail. error:" + e.Message);
                    }
                }
                else if (Directory.Exists(fileFullName))
                {
                    size = GetFolderSize(fileFullName);
                }

                ret = ret + SizeToDfxStr(size) + ";";
            }
            return ret;
        }

        /// <summary>
        /// Unlike GetDfxFilesSize, adds all files and folders into one total and formats it once
        /// with SizeToStr; missing or unreadable paths add nothing to the total.
        /// </summary>
        public static string GetFilesSize(List<string> listFileFullName)
        {
            double size = 0;
            foreach (var fileFullName in listFileFullName)
            {
                if (File.Exists(fileFullName))
                {
                    try
                    {
                        size += new FileInfo(fileFullName).Length;
                    }
                    catch(Exception e)
                    {
                        Logger.Error("[TransferStation]get file length fail. result:" + e.HResult);
                        Logger.Debug("[TransferStation]get file length fail. error:" + e.Message);
                    }
                }
                else if (Directory.Exists(fileFullName))
                {
                    size += GetFolderSize(fileFullName);
                }
            }
            return SizeToStr(size);
        }

        /// <summary>
        /// Picks the largest binary unit not above the size and truncates to two decimals instead
        /// of rounding. 1536 bytes gives 1536 / 1024 = 1.5, times 100 is 150, back to 1.5, so "1.5
        /// KB". 1500000 bytes is 1.4305... MB, 143.05 truncates to 143, so "1.43 MB". The number is
        /// printed with the current culture's ToString.
        /// </summary>
        public static string SizeToStr(double size)
        {
            string ret = "";
            if (size < SIZE_UNIT)
            {
                ret = (((int)(size * DOUBLE_ONEHUNDRED)) / DOUBLE_ONEHUNDRED).ToString() + " Byte";
            }
            else if(size >= SIZE_UNIT && size < SIZE_MB)
            {
                ret = (((int)(size / SIZE_UNIT * DOUBLE_ONEHUNDRED)) / DOUBLE_ONEHUNDRED).ToString() + " KB";
            }
            else if (size >= SIZE_MB && size < SIZE_GB)
            {
                ret = (((int)(size / SIZE_MB * DOUBLE_ONEHUNDRED)) / DOUBLE_ONEHUNDRED).ToString() + " MB";
            }
            else if (size >= SIZE_GB)
            {
                ret = (((int)(size / SIZE_GB * DOUBLE_ONEHUNDRED)) / DOUBLE_ONEHUNDRED).ToString() + " GB";
            }
            return ret;
        }

        /// <summary>
        /// Uses the same unit choice and two-decimal truncation as SizeToStr, but places the
        /// number, through UITools.GetDoubleVarString, into a per-unit string taken from the UI
        /// resources, so the wording and layout come from those resources.
        /// </summary>
        public static string SizeToFormat(double size)
        {
            string ret = "";
            double num = 0;
            if (size < SIZE_UNIT)
            {
                num = ((int)(size * DOUBLE_ONEHUNDRED)) / DOUBLE_ONEHUNDRED;
                ret = String.Format(UITools.GetResourceValue("TRANSFERSTATION_TIPS_FILESIZE_UNIT_BYTE").ToString(),UITools.GetDoubleVarString(num));
            }
            else if (size >= SIZE_UNIT && size < SIZE_MB)
            {
                num = size / SIZE_UNIT;
                num = ((int)(num * DOUBLE_ONEHUNDRED)) / DOUBLE_ONEHUNDRED;
                ret = String.Format(UITools.GetResourceValue("TRANSFERSTATION_TIPS_FILESIZE_UNIT_KB").ToString(), UITools.GetDoubleVarString(num));
            }
            else if (size >= SIZE_MB && size < SIZE_GB)
            {
                num= size / SIZE_MB;
                num = ((int)(num * DOUBLE_ONEHUNDRED)) / DOUBLE_ONEHUNDRED;
                ret = String.Format(UITools.GetResourceValue("TRANSFERSTATION_TIPS_FILESIZE_UNIT_MB").ToString(), UITools.GetDoubleVarString(num));
            }
            else if (size >= SIZE_GB)
            {
                num = size / SIZE_GB;
                num = ((int)(num * DOUBLE_ONEHUNDRED)) / DOUBLE_ONEHUNDRED;
                ret = String.Format(UITools.GetResourceValue("TRANSFERSTATION_TIPS_FILESIZE_UNIT_GB").ToString(), UITools.GetDoubleVarString(num));
            }
            return ret;
        }

        /// <summary>
        /// Compact form for reports, with a one-letter unit and a whole number from Math.Round.
        /// Math.Round rounds halves to the even neighbor by default, so 1536 bytes (1.5 KB) gives
        /// "2K" and 2560 bytes (2.5 KB) also gives "2K".
        /// </summary>
        public static string SizeToDfxStr(double size)
        {
            string ret = "";
            if (size < SIZE_UNIT)
            {
                ret = Math.Round(size, 0).ToString() + "B";
            }
            else if (size >= SIZE_UNIT && size < SIZE_MB)
            {
                ret = Math.Round(size / SIZE_UNIT, 0).ToString() + "K";
            }
            else if (size >= SIZE_MB && size < SIZE_GB)
            {
                ret = Math.Round(size / SIZE_MB, 0).ToString() + "M";
            }
            else if (size >= SIZE_GB)
            {
                ret = Math.Round(size / SIZE_GB, 0).ToString() + "G";
            }
            return ret;
        }

        //to byte
        public static double StrSizeToByte(string size)
        {
            // Reverses SizeToStr. It looks for the unit in the order GB, MB, KB, Byte, parses the
            // part before the unit and multiplies it by that unit's byte count, so "1.5 KB" gives
            // 1.5 * 1024 = 1536. Text with none of these units gives 0. Because SizeToStr
            // truncates, a round trip can come back smaller than the original size.
            string[] sep = { "" };
            double byteRate = 0;
            if (size.Contains("GB"))
            {
                sep[0] = "GB";
                byteRate = SIZE_GB;
            }
            else if (size.Contains("MB"))
            {
                sep[0] = "MB";
                byteRate = SIZE_MB;
            }
            else if (size.Contains("KB"))
            {
                sep[0] = "KB";
                byteRate = SIZE_KB;
            }
            else if (size.Contains("Byte"))
            {
                sep[0] = "Byte";
                byteRate = SIZE_BYTE;
            }
            else
            {
                return 0;
            }
            return (Convert.ToDouble(size.Split(sep, StringSplitOptions.RemoveEmptyEntries)[0]) * byteRate);
        }

        /// <summary>
        /// Decides whether a batch is too large. It adds the Encoding.Default byte counts of the
        /// string each record carries for its type: the path for DOC and IMAGE, the markup for HTML
        /// and the full text for TEXT. The contents of document and image files are therefore not
        /// counted. When the first record is TEXT or HTML, a tighter 1 MB check comes first. A null
        /// or empty list counts as not too large.
        /// </summary>
        public static bool IsExceedSize(List<CommonFileInfo> listCommonFileInfo)
        {
            if (listCommonFileInfo == null || listCommonFileInfo.Count == 0)
            {
                Logger.Warn("listCommonFileInfo is null or count is 0");
                return false;
            }
            // Records of any type other than the four below add nothing to total.
            int total = 0;
            foreach (var item in listCommonFileInfo)
            {
                if (item.FileType == FileTypeEnum.DOC)
                {
                    total += Encoding.Default.GetBytes(item.FilePath.ToCharArray()).Length;
                    Logger.Debug("FileType is DOC");
                }
                else if (item.FileType == FileTypeEnum.HTML)
                {
                    total += Encoding.Default.GetBytes(item.Html.ToCharArray()).Length;
                    Logger.Debug("FileType is HTML");
                }
                else if (item.FileType == FileTypeEnum.IMAGE)
                {
                    total += Encoding.Default.GetBytes(item.FilePath.ToCharArray()).Length;
                    Logger.Debug("FileType is IMAGE");
                }
                else if (item.FileType == FileTypeEnum.TEXT)
                {
                    total += Encoding.Default.GetBytes(item.FullText.ToCharArray()).Length;
                    Logger.Debug("FileType is TEXT");
                }
            }
            Logger.Debug(string.Format("Text size is {0} B", total));

            // Only the first record's type chooses the extra check. For TEXT the summed bytes must
            // stay at or below 1 MB. For HTML only the first record's FullText is measured against
            // 1 MB.
            if (listCommonFileInfo[0].FileType == FileTypeEnum.TEXT)
            {      
                if (total > SIZE_MB)
                {
                    Logger.Warn("[TransferStation] TEXT info size is " + total.ToString());
                    return true;
                }
            }
            else if (listCommonFileInfo[0].FileType == FileTypeEnum.HTML)
            {
                int len = Encoding.Default.GetBytes(listCommonFileInfo[0].FullText.ToCharArray()).Length;
                if (len > SIZE_MB)
                {
                    Logger.Warn("[TransferStation] HTML text info size is " + total.ToString());
                    return true;
                }
            }
            
            // Every batch that passes the checks above must also stay within 10 MB overall. Three
            // text records of 400 KB each, 1.2 MB together, already fail the TEXT check above.
            if (total > MAXTEXTSIZE)
            {
                Logger.Warn("[TransferStation] info size is " + total.ToString());
                return true;
            }         
            return false;
        }

        /// <summary>
        /// Returns the whole file as text, or an empty string when no file exists at the path,
        /// which includes a folder path. File.ReadAllText detects the encoding from a byte order
        /// mark and otherwise reads UTF-8.
        /// </summary>
        public static string ReadText(string path)
        {
            if (!File.Exists(path))
            {
                Logger.Warn("[SetText] path is non-existent");
                return string.Empty;
            }
            string text = File.ReadAllText(path);
            Logger.Debug("[SetText] text is " + text);
            return text;
        }

        /// <summary>
        /// Fills a record's preview and full text. Runs of whitespace, including line breaks and
        /// tabs, are collapsed to single spaces, and then the first 128 characters are kept, so
        /// "a\r\n\tb" previews as "a b". Only an empty input reaches the else branch, because
        /// all-whitespace text collapses to one space; the callers here pass only non-empty text.
        /// </summary>
        public static void SetTextInfo(string text, CommonFileInfo fileInfo)
        {
            var reg = new Regex("[\\s]+");
            string str = reg.Replace(text, " ");
            if (!String.IsNullOrEmpty(str))
            {
                // Takes the shorter of the string length and MAX_TEXT_LEN so that Substring never
                // reads past the end.
                int len = str.Length < MAX_TEXT_LEN ? str.Length : MAX_TEXT_LEN;
                fileInfo.Text = str.Substring(0, len);
            }
            else
            {
                Logger.Error("[TransferStation] text is null or empty after postprocess");
                fileInfo.Text =" ";
            }
            // FullText gets the original text rather than the collapsed one, so its line breaks
            // are kept for saving.
            fileInfo.FullText = text;
        }

        /// <summary>
        /// Merges all usable entries of the path array into one HTML record, in path order: images
        /// become img tags and .txt files become HTML-encoded paragraphs. The last array entry is
        /// never read as a path. When type is HTML it always returns a one-item list, even if no
        /// path was usable or saving failed; for any other type it returns an empty list.
        /// </summary>
        public static List<CommonFileInfo> CreateHtmlInfo(string[] splitPath, FileTypeEnum type)
        {
            List<CommonFileInfo> commonFileInfoList = new List<CommonFileInfo>();
            if (type != FileTypeEnum.HTML)
            {
                return commonFileInfoList;
            }

            string html = "";
            string text = string.Empty;
            string imageInfo = string.Empty;
            string segPath = string.Empty;
            // One record collects everything. SubImagePath receives the first image path only if
            // the record's SubImagePath starts out equal to the empty string.
            CommonFileInfo commonFileInfo= new CommonFileInfo();
            commonFileInfo.FileType = type;
            // Stops before the last entry of splitPath, so that entry is never treated as a path;
            // CreateNonHtmlInfo uses the same bound.
            for (int i = 0; i < splitPath.Length-1; i++)
            {
                string item = splitPath[i];
                if (!Directory.Exists(item) && !File.Exists(item))
                {
                    Logger.Debug("file is non-existent file is " + item);
                    continue;
                }

                // tempPath is built character by character and ends up equal to item.
                string tempPath = "";
                for (int j = 0; j < item.Length; j++)
                {
                    tempPath += item[j].ToString();
                }
                Logger.Debug("tempPath : " + tempPath);
                string[] sep={"\\"};
                // The file name is the last backslash-separated segment; a path that uses only
                // forward slashes stays whole.
                string fileName = tempPath.Split(sep,StringSplitOptions.RemoveEmptyEntries).Last();

                if (UICommonTools.IsRealImage(tempPath))
                {   
                    if(commonFileInfo.SubImagePath == "")
                    {
                        commonFileInfo.SubImagePath = tempPath;
                    }
                    // Each image path is added with a trailing '|'. SaveRecieveHTML depends on
                    // this when it cuts out the first image with IndexOf('|').
                    imageInfo = imageInfo + tempPath + "|";
                    html += CreateImageHtml(tempPath);
                }
                else
                {
                    // Entries that are not images must contain .txt somewhere in the file name;
                    // any other entry is skipped and left out of segPath.
                    if (!fileName.Contains(".txt"))
                    {
                        Logger.Error("[TransferStation] file path is invalid");
                        continue;
                    }
                    string tempStr = ReadText(tempPath);
                    Logger.Debug("tempStr : " + tempStr);
                    if (!String.IsNullOrEmpty(tempStr))
                    {
                        text += tempStr;
                        text += "\n";
                        // HTML-encoding makes characters such as < and & show as text inside the
                        // paragraph. The plain text keeps one newline per file for FullText.
                        html = html + "<p>" + HttpUtility.HtmlEncode(tempStr) + "</p>";
                        html += "\r\n";
                    }
                }
                // segPath lists every accepted image and .txt path in order, each followed by '|';
                // TransHtmlToQQUnicodeRichEditFormat later splits it to rebuild the content. A
                // .txt file that reads as empty is still listed.
                segPath = segPath + tempPath + "|";
            }

            // The fragment is wrapped in the clipboard HTML header before it is stored, so Html
            // holds the header with its offsets, not bare markup.
            commonFileInfo.Html = CreateHtml(html);
            if (!String.IsNullOrEmpty(text))
            {
                SetTextInfo(text, commonFileInfo);
            }
            commonFileInfoList.Add(commonFileInfo);

            Logger.Debug("[ts] Start SaveRecieveHTML");
            // Saving fills Id, the thumbnail fields and UnicodeRichEditFormat on the record. A
            // failure is only logged, and the unsaved record is still returned.
            if (!SaveRecieveHTML(commonFileInfoList, imageInfo, segPath))
            {
                Logger.Error("[ts] SaveRecieveHTML Failed");
            }
            return commonFileInfoList;
        }

        /// <summary>
        /// Creates one record per existing entry of the path array, again skipping the last entry,
        /// so at least two entries are needed for any output. TEXT records also get their file
        /// content, and every record gets a name, path and size. Saving then follows the first
        /// record's type: TEXT saves only that first record, DOC saves all of them, and other types
        /// such as IMAGE are returned unsaved. If saving fails, the list comes back empty.
        /// </summary>
        public static List<CommonFileInfo> CreateNonHtmlInfo(string[] splitPath, FileTypeEnum type)
        {
            List<CommonFileInfo> commonFileInfoList = new List<CommonFileInfo>();
            if (type == FileTypeEnum.HTML)
            {
                Logger.Warn("type is Html");
                return commonFileInfoList;
            }
            // With fewer than two entries there is nothing before the excluded last entry, so an
            // empty list is returned.
            if(splitPath == null || splitPath.Length < 2)
            {
                Logger.Warn("splitPath length is Html");
                return commonFileInfoList;
            }

            int num = splitPath.Length - 1;
            string text = string.Empty;
            for (int i = 0; i < num; i++)
            {
                CommonFileInfo commonFileInfo = new CommonFileInfo();
                commonFileInfo.FileType = type;

                string item = splitPath[i];
                // Folders pass this check too; their size then comes from GetFolderSize through
                // GetFileSize.
                if (!Directory.Exists(item) && !File.Exists(item))
                {
                    Logger.Debug("file is non-existent file is " + item);
                    continue;
                }

                string tempPath = "";
                for (int j = 0; j < item.Length; j++)
                {
                    tempPath += item[j].ToString();
                }
                Logger.Debug("tempPath : " + tempPath);
                string[] sep ={"\\"};
                string fileName = tempPath.Split(sep,StringSplitOptions.RemoveEmptyEntries).Last();
                if (commonFileInfo.FileType == FileTypeEnum.TEXT)
                {
                    if(string.IsNullOrEmpty(tempPath))
                    {
                        Logger.Warn("tempPath is null or empty");
                        continue;
                    }
                    // ReadText returns an empty string for a path that is not a file, so a folder
                    // in a TEXT batch gets no Text or FullText here.
                    text = ReadText(tempPath);
                    if (!String.IsNullOrEmpty(text))
                    {
                        SetTextInfo(text, commonFileInfo);
                    }
                    Logger.Debug("fileInfo text : " + commonFileInfo.Text);
                }
                commonFileInfo.FileName = fileName;
                commonFileInfo.FilePath = tempPath;
                commonFileInfo.FileSize = GetFileSize(tempPath);
                if (UICommonTools.IsRealImage(tempPath))
                {
                    commonFileInfo.SubImagePath = tempPath;
                }
                Logger.Debug("FileName : " + commonFileInfo.FileName + " FilePath : " + commonFileInfo.FilePath + String.Format("FileType : {0} FileSize : {1}", commonFileInfo.FileType, commonFileInfo.FileSize));
                commonFileInfoList.Add(commonFileInfo);
            }

            if (commonFileInfoList.Count == 0)
            {
                Logger.Warn("no existing file found");
                return commonFileInfoList;
            }

            // Every record was given the type passed in, so checking the first record decides for
            // the whole list.
            if (commonFileInfoList[0].FileType == FileTypeEnum.TEXT)
            {
                // Only the first text record is written to the database; later text records are
                // not saved by this step.
                if (!SaveRecieveText(commonFileInfoList[0]))
                {
                    Logger.Warn("Save recieve text failed");
                    commonFileInfoList = new List<CommonFileInfo>();
                }
            }
            else if(commonFileInfoList[0].FileType == FileTypeEnum.DOC)
            {
                if(!SaveRecieveFile(commonFileInfoList))
                {
                    Logger.Warn("Save recieve doc failed");
                    commonFileInfoList = new List<CommonFileInfo>();
                }
            }
            return commonFileInfoList;
        }

        /// <summary>
        /// Wraps a fragment in the Windows clipboard HTML header, whose StartHTML, EndHTML,
        /// StartFragment and EndFragment fields give UTF-8 byte offsets into the whole string. The
        /// header is first formatted with zeros to measure its length. That length does not change
        /// when the real numbers are filled in, because each field is padded to eight digits, so
        /// the offsets stay correct as long as each one fits in eight digits.
        /// </summary>
        public static string CreateHtml(string htmlFragment)
        {
            string HeaderTemplate = "Version:1.0\r\n                StartHTML:{0:00000000}\r\n                EndHTML:{1:00000000}\r\n                StartFragment:{2:00000000}\r\n                EndFragment:{3:00000000}\r\n                ";
            string HtmlStart = "<html>\r\n                <body>\r\n                <!--StartFragment-->\r\n                ";
            string HtmlEnd = "\r\n                <!--EndFragment-->\r\n                </body>\r\n                </html>";
            var encoding = Encoding.UTF8;
            int StartHTML = encoding.GetByteCount(string.Format(HeaderTemplate, 0, 0, 0, 0));
            // Offsets are counted in UTF-8 bytes, not characters, so non-ASCII text moves
            // EndFragment further than its character count. A 10-byte fragment ends 10 bytes after
            // StartFragment, and EndHTML then adds the byte length of the closing tags.
            int StartFragment = StartHTML + encoding.GetByteCount(HtmlStart);
            int EndFragment = StartFragment + encoding.GetByteCount(htmlFragment);
            int EndHTML = EndFragment + encoding.GetByteCount(HtmlEnd);
            var sb = new StringBuilder();
            sb.AppendFormat(HeaderTemplate, StartHTML, EndHTML, StartFragment, EndFragment);
            sb.Append(HtmlStart);
            sb.Append(htmlFragment);
            sb.Append(HtmlEnd);
            // Encoding to UTF-8 and decoding back returns the same text for well-formed strings;
            // an unpaired surrogate would come back as a replacement character.
            byte[] htmlBytes = encoding.GetBytes(sb.ToString());
            return encoding.GetString(htmlBytes);
        }

        /// <summary>
        /// Returns one img tag with the path, width and height inserted as given; with the
        /// defaults, both size attributes are empty strings.
        /// </summary>
        public static string CreateImageHtml(string imagePath, string width = "", string height = "")
        {
            return "<img src = \"" + imagePath + "\" width = \"" + width + "\" height = \"" + height + "\">\r\n";
        }

        /// <summary>
        /// Computes a centered square crop for images larger than 48 pixels in either direction,
        /// and the whole image otherwise, trimming the longer side. A 96 by 48 image compares 96 /
        /// 48 = 2 against 48 / 48 = 1, so cutLen is 48, left is 24 and right is 72. Because right
        /// is an inclusive index, the crop is 49 wide by 48 high. The results are returned through
        /// the ref parameters.
        /// </summary>
        private static void GetClipImageSize(Bitmap source, ref int dstLeft, ref int dstTop, ref int dstWidth, ref int dstHeight)
        {
            int left = 0;
            int top = 0;
            int right = 0;
            int bottom = 0;
            if (source.Width <= BASIC_WIDTH && source.Height <= BASIC_HEIGHT)
            {
                left = 0;
                top = 0;
                right = source.Width - 1;
                bottom = source.Height - 1;
            }
            else if ( source.Width / BASIC_WIDTH > source.Height / BASIC_HEIGHT)
            {
                // The crop width is the height scaled to the target ratio, and the float result is
                // truncated to int.
                int cutLen = (int)(source.Height / BASIC_HEIGHT * BASIC_WIDTH);
                int tempLeft = source.Width / HALF_VALUE - cutLen / HALF_VALUE;
                int tempRight = source.Width / HALF_VALUE + cutLen / HALF_VALUE;
                // Clamping keeps both crop edges inside the bitmap's pixel range.
                left = tempLeft > 0 ? tempLeft : 0;
                top = 0;
                right = tempRight > source.Width - 1 ? source.Width - 1 : tempRight;
                bottom = source.Height - 1;
            }
            else
            {
                // Taller images, and images whose two ratios are equal, end up here: the full
                // width is kept and a centered band of cutLen rows is taken.
                int cutLen = (int)(source.Width / BASIC_WIDTH * BASIC_HEIGHT);
                int tempTop = source.Height / HALF_VALUE - cutLen / HALF_VALUE;
                int tempBottom = source.Height / HALF_VALUE + cutLen / HALF_VALUE;
                left = 0;
                top = tempTop > 0 ? tempTop : 0;
                right = source.Width - 1;
                bottom = tempBottom > source.Height - 1 ? source.Height - 1 : tempBottom;
            }
            dstLeft = left;
            dstTop = top;
            dstWidth = right - left + 1;
            dstHeight = bottom - top + 1;
        }

        /// <summary>
        /// Returns a new bitmap owned by the caller, or null when the source is null or cropping or
        /// scaling throws; the source is not disposed here. A crop at most 100 pixels in width or
        /// height is copied at its own size. Only when both exceed 100 is it drawn scaled into 100
        /// by 100; a 1000 by 500 image, for example, has a crop about 500 pixels square that gets
        /// scaled down.
        /// </summary>
        public static Bitmap ScaleAndClipImage(Bitmap source)
        {
            Logger.Debug("[TransferStation] clip image start");
            if (source == null)
            {
                Logger.Error("[TransferStation] source is null");
                return null;
            }

            int left = 0;
            int top = 0;
            int width = 0;
            int height = 0;
            GetClipImageSize(source, ref left, ref top, ref width, ref height);
            try
            {
                Rectangle rect = new Rectangle(new Point(left, top), new Size(width, height));
                Bitmap dest = null;
                // Because every crop of a larger image is close to square, this mostly comes down
                // to whether the crop's side is at most 100 pixels.
                if (width <= MAX_THUMBNAIL_WIDTH || height <= MAX_THUMBNAIL_HEIGHT)
                {
                    dest = source.Clone(rect, source.PixelFormat);
                }
                else
                {
                    dest = new Bitmap(MAX_THUMBNAIL_WIDTH, MAX_THUMBNAIL_HEIGHT);
                    if (dest == null)
                    {
                        Logger.Error("[TransferStation] create bmp failed");
                        return null;
                    }
                    // DrawImage maps the crop rectangle of the source onto the whole 100 by 100
                    // target, scaling it in both directions.
                    Graphics.FromImage(dest).DrawImage(source, new Rectangle(0, 0, MAX_THUMBNAIL_WIDTH, MAX_THUMBNAIL_HEIGHT), new Rectangle(left, top, width, height), GraphicsUnit.Pixel);
                }
                return dest;
            }
            catch 
            {
                Logger.Error("[TransferStation] save scaled and clipped thumbnail failed");
                return null;
            }
        }

        /// <summary>
        /// Loads an image file and returns its cropped thumbnail, or null when
        /// UICommonTools.IsRealImage rejects the path or loading fails.
        /// </summary>
        public static Bitmap GetImageThumbnailByPath(string imagePath)
        {
            if (!UICommonTools.IsRealImage(imagePath))
            {
                Logger.Error("[TransferStation] input is not real image");
                return null;
            }

            Bitmap bitmap = null;
            FileStream stream = null;
            try
            {
                // FileShare.ReadWrite lets the file be read even while another process has it open
                // for writing.
                stream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                if (stream != null)
                {
                    // In GDI+ a Bitmap built from a stream needs that stream for as long as the
                    // bitmap lives. The loaded image is therefore copied into a new Bitmap, so the
                    // stream can be disposed right away.
                    using (Bitmap loaded = new Bitmap(stream))
                    {
                        bitmap = new Bitmap(loaded);
                    }
                    stream.Dispose();
                    stream = null;
                }
            }
            catch 
            {
                Logger.Error("[TransferStation] draw bitmap failed");
                if (stream != null)
                {
                    stream.Dispose();
                    stream = null;
                }
                return null;
            }
            if (bitmap == null)
            {
                Logger.Error("[TransferStation] new bitmap failed");
                return null;
            }

            // Only the full-size copy is disposed here; the thumbnail returned by
            // ScaleAndClipImage belongs to the caller.
            Bitmap dest = ScaleAndClipImage(bitmap);
            bitmap.Dispose();
            return dest;
        }

        /// <summary>
        /// Writes the thumbnail as a PNG named after its index into the save directory and returns
        /// that path. It returns an empty string when the thumbnail is null or saving fails. The
        /// same index always gives the same file name, so a later save replaces an earlier file.
        /// The bitmap is disposed only after a successful save.
        /// </summary>
        public static string SaveThumbnail(Bitmap thumbnail, int thumbnailIndex)
        {
            if (thumbnail != null)
            {
                string filePath = ContentSaveHelper.GetInstance().GetSaveFileDirectory() + "\\thumbnail_" + thumbnailIndex.ToString() + ".png";
                try
                { 
                    thumbnail.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
                    thumbnail.Dispose();
                }
                catch  (Exception e)
                {
                    Logger.Debug("[TransferStation] save thumbnail failed: " + e.Message);
                    return String.Empty;
                }
                return filePath;
            }
            return String.Empty;
        }

        /// <summary>
        /// Protects the text with DPAPI for the current Windows user and writes the resulting bytes
        /// to the file. The text is first encoded as UTF-16, which DecryptContent mirrors. No extra
        /// entropy is used, so only the same user account can unprotect the data. Every failure is
        /// logged, and the method simply returns.
        /// </summary>
        public static void WriteEncryptedData(string content, string filePath)
        {
            Logger.Debug("WriteEncryptedData Enter");
            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(filePath, FileMode.OpenOrCreate);
            }
            catch (Exception e)
            {
                Logger.Debug("[TransferStation] open file stream failed: " + e.Message);
                return;
            }
            if (fileStream == null)
            {
                Logger.Error("[TransferStation] create file stream failed while saving input content");
                return;
            }

            try
            {
                byte[] cipherText = ProtectedData.Protect(Encoding.Unicode.GetBytes(content), null, DataProtectionScope.CurrentUser);
                if (fileStream.CanWrite && cipherText != null)
                {
                    fileStream.Write(cipherText, 0, cipherText.Length);
                }
            }
            catch (Exception e)
            {
                Logger.Debug("[TransferStation] encrypt content failed: " + e.Message);
            }
            fileStream.Close();
        }

        /// <summary>
        /// Starts WriteEncryptedData on a new thread and returns at once. True only means the
        /// thread was started, so the file may not exist or be complete yet when this method
        /// returns.
        /// </summary>
        public static bool EncryptContent(string content, string filePath)
        {
            Logger.Debug("EncryptContent Enter");
            Thread thread = new Thread(() => WriteEncryptedData(content, filePath));
            if (thread == null)
            {
                Logger.Error("[TransferStation] create encrypt content thread failed");
                return false;
            }
            thread.Start();
            return true;
        }

        /// <summary>
        /// Reads a file written by WriteEncryptedData and returns the decoded text. It returns an
        /// empty string when the path lacks .txt, reading fails, or DPAPI cannot unprotect the
        /// bytes, for example because another user protected them.
        /// </summary>
        public static string DecryptContent(string filePath)
        {
            if (!filePath.Contains(".txt"))
            {
                Logger.Error("[TransferStation] file path is invalid");
                return string.Empty;
            }
            FileStream fileStream = new FileStream(filePath, FileMode.Open);
            if (fileStream == null)
            {
                Logger.Error("[TransferStation] create file stream failed while read content");
                return string.Empty;
            }
            byte[] cipherText = null;
            try
            {
                // The whole file is read into one buffer whose size is the file length cast to
                // int.
                int fileLength = (int)fileStream.Length;
                cipherText = new byte[fileLength];
                if (cipherText == null)
                {
                    fileStream.Close();
                    Logger.Error("[TransferStation] create content buffer failed while read content");
                    return string.Empty;
                }
                fileStream.Read(cipherText, 0, fileLength);
            }
            catch (Exception e)
            {
                Logger.Debug("[TransferStation] read content failed: " + e.Message);
                fileStream.Close();
                return string.Empty;
            }
            fileStream.Close();

            try
            {
                byte[] clearText = ProtectedData.Unprotect(cipherText, null, DataProtectionScope.CurrentUser);
                return Encoding.Unicode.GetString(clearText);
            }
            catch
            {
                Logger.Error("[TransferStation] decrypt content failed");
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes the text unprotected, replacing any existing file; File.WriteAllText uses UTF-8
        /// without a byte order mark. Errors are only logged.
        /// </summary>
        public static void WriteUnEncryptedData(string content, string filePath)
        {
            try
            {
                File.WriteAllText(filePath, content);
            }
            catch
            {
                Logger.Error("WriteUnEncryptedData Failed");
            }
        }

        /// <summary>
        /// Plain-text counterpart of EncryptContent: it returns true as soon as the writer thread
        /// starts, before the file is written.
        /// </summary>
        public static bool UnEncryptContent(string content, string filePath)
        {
            Thread thread = new Thread(() => WriteUnEncryptedData(content, filePath));
            if (thread == null)
            {
                Logger.Error("[TransferStation] create unencrypt content thread failed");
                return false;
            }
            thread.Start();
            return true;
        }

        /// <summary>
        /// Plain-text counterpart of DecryptContent: after the same .txt check, it returns the file
        /// content unchanged.
        /// </summary>
        public static string UnDecryptContent(string filePath)
        {
            if (!filePath.Contains(".txt"))
            {
                Logger.Error("[TransferStation] file path is invalid");
                return string.Empty;
            }
            string content = File.ReadAllText(filePath);
            return content;
        }

        /// <summary>
        /// Inserts one table row per record, with a PNG thumbnail made for video and image
        /// documents, and copies the returned ids onto the records. The first row added gets
        /// FirstItemFlag 1 and later rows get 0, while every row gets DataType 0 and DevType 1.
        /// Returns false when the database returns no ids.
        /// </summary>
        private static bool SaveRecieveFile(List<CommonFileInfo> recieveCommonFileInfoList)
        {
            List<ContentSaveHelper.TableParam> paramInfoList = new List<ContentSaveHelper.TableParam>();
            if (paramInfoList == null)
            {
                Logger.Error("[TransferStation] create list failed while saving drag text");
                return false;
            }
            int firstItemFlag = 1;
            int thumbnailIndex = 0;
            foreach (var item in recieveCommonFileInfoList)
            {
                try
                {
                    // The document type is recognized by the icon path UICommonTools.ChooseDocType
                    // picks for the file. Types other than video and image keep a null thumbnail,
                    // so SaveThumbnail returns an empty SubImagePath for them.
                    string docType = UICommonTools.ChooseDocType(item.FilePath);
                    Bitmap thumbnail = null;
                    if (docType.Contains("2x/ic_Video@2x.png"))
                    {
                        thumbnail = ScaleAndClipImage(UICommonTools.GetThumbnailByPath(item.FilePath));
                    }
                    else if (docType.Contains("2x/ic_images@2x.png"))
                    {
                        thumbnail = GetImageThumbnailByPath(item.FilePath);
                    }
                    item.SubImagePath = SaveThumbnail(thumbnail, thumbnailIndex);
                    // The index advances for every record that reaches this line, even one without
                    // a thumbnail, so the numbers of the thumbnail files written follow record
                    // order and can have gaps.
                    thumbnailIndex++;
                }
                catch (Exception e)
                {
                    Logger.Debug("SaveDragFile Save Video Thumbnail Fail " + e.Message);
                    // A record whose thumbnail step throws gets no row at all.
                    continue;
                }
                var paramInfo = new ContentSaveHelper.TableParam();
                if (paramInfo == null)
                {
                    Logger.Error("[TransferStation] create item failed while saving drag file");
                    return false;
                }
                paramInfo.DevType = 1;
                paramInfo.FirstItemFlag = firstItemFlag;
                paramInfo.DataType = 0;
                paramInfo.DataPath = item.FilePath;
                paramInfo.SubImagePath = item.SubImagePath;
                // If the time lookup fails, LastWriteTime stays unset and the row is still added.
                try
                {
                    paramInfo.LastWriteTime = File.GetLastWriteTime(paramInfo.DataPath).ToString();
                }
                catch
                {
                    Logger.Error("[TransferStation] Image Type File GetLastWriteTime fail");
                }
                paramInfoList.Add(paramInfo);
                firstItemFlag = 0;
            }

            List<long> listId = ContentSaveHelper.GetInstance().InsertVaule(paramInfoList);
            if (listId == null || listId.Count < 1)
            {
                Logger.Warn("id is null or count is 0");
                return false;
            }
            // Ids are assigned by position: listId[i] goes to the i-th record of the input list.
            for (int i = 0; i < listId.Count; i++)
            {
                recieveCommonFileInfoList[i].Id = listId[i];
            }
            return true;
        }

        /// <summary>
        /// Saves one text record as a single row with DataType 1, DevType 1 and FirstItemFlag 1
        /// that points at the original file path, then stores the first returned id on the record.
        /// Records that are not TEXT are refused.
        /// </summary>
        private static bool SaveRecieveText(CommonFileInfo commonFileInfo)
        {
            if (commonFileInfo.FileType != FileTypeEnum.TEXT)
            {
                Logger.Warn("[ts] SaveRecieveText Type is not TEXT");
                return false;
            }
            List<ContentSaveHelper.TableParam> paramInfoList = new List<ContentSaveHelper.TableParam>();
            ContentSaveHelper.TableParam paramInfo = new ContentSaveHelper.TableParam();
            if (paramInfoList == null || paramInfo == null)
            {
                Logger.Error("[TransferStation] create list and item failed while saving drag text");
                return false;
            }
            paramInfo.DevType = 1;
            paramInfo.FirstItemFlag = 1;
            paramInfo.DataType = 1;
            // Without a file path, DataPath keeps its default value.
            if (!String.IsNullOrEmpty(commonFileInfo.FilePath))
            {
                paramInfo.DataPath = commonFileInfo.FilePath;
            }

            paramInfoList.Add(paramInfo);
            List<long> listId = ContentSaveHelper.GetInstance().InsertVaule(paramInfoList);
            if (listId == null || listId.Count < 1)
            {
                Logger.Error("[TransferStation] save text to database failed");
                return false;
            }
            commonFileInfo.Id = listId[0];
            return true;
        }

        /// <summary>
        /// Saves the merged HTML record as one row with DataType 3, the device type from IPCHelper,
        /// and segPath as EachSegPath. When the save directory is known, it also writes the
        /// protected HTML and the plain text to timestamped files and makes a thumbnail of the
        /// first image; without a directory, only the row is inserted. Afterwards it builds
        /// UnicodeRichEditFormat from segPath and sets the record's Id.
        /// </summary>
        static private bool SaveRecieveHTML(List<CommonFileInfo> recieveCommonFileInfoList, string imageInfo, string segPath)
        {
            Logger.Debug("[TransferStation] SaveRecieveHTML");
            var commonFileInfo = recieveCommonFileInfoList[0];
            List<ContentSaveHelper.TableParam> paramInfoList = new List<ContentSaveHelper.TableParam>();
            var paramInfo = new ContentSaveHelper.TableParam();
            if (paramInfoList == null || paramInfo == null)
            {
                Logger.Error("[TransferStation] create list and item failed while saving drag html");
                return false;
            }
            paramInfo.DevType = (int)IPCHelper.GetInstance().sendDeviceType;
            paramInfo.FirstItemFlag = 1;
            paramInfo.DataType = 3;
            paramInfo.EachSegPath = segPath;
            string targetDirectoryPath = ContentSaveHelper.GetInstance().GetSaveFileDirectory();
            Logger.Debug("dir : " + targetDirectoryPath);

            if (!String.IsNullOrEmpty(targetDirectoryPath))
            {
                string htmlText = commonFileInfo.Html;
                paramInfo.SubImagePath = imageInfo;
                if (!string.IsNullOrEmpty(paramInfo.SubImagePath))
                {
                    // imageInfo holds "path1|path2|", so the text before the first '|' is the
                    // first image; "C:\a.png|C:\b.jpg|" gives "C:\a.png". That image's name and
                    // size then stand for the whole record.
                    commonFileInfo.SubImagePath = paramInfo.SubImagePath.Substring(0, paramInfo.SubImagePath.IndexOf('|'));
                    commonFileInfo.FileName = Path.GetFileName(commonFileInfo.SubImagePath);
                    commonFileInfo.FileSize = GetFileSize(commonFileInfo.SubImagePath);
                    Bitmap thumbnail = GetImageThumbnailByPath(commonFileInfo.SubImagePath);
                    // Every HTML save uses thumbnail index 0, so it writes to the same
                    // thumbnail_0.png as other saves that use index 0 in this directory.
                    commonFileInfo.SubImagePath = SaveThumbnail(thumbnail, 0);
                    if (string.IsNullOrEmpty(commonFileInfo.SubImagePath))
                    {
                        // If no thumbnail was saved, the record still points at the file name
                        // SaveThumbnail would have used.
                        commonFileInfo.SubImagePath = targetDirectoryPath + "\\thumbnail_0.png";
                    }
                }

                // File names carry the time to the second, so two saves within the same second
                // produce the same name.
                paramInfo.DataPath = targetDirectoryPath + "\\html_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";
                try
                {
                    // EncryptContent writes on a background thread, so the row below can be
                    // inserted before the file exists.
                    if (!EncryptContent(htmlText, paramInfo.DataPath))
                    {
                        return false;
                    }
                    // The plain text goes into its own unprotected file, but only when FullText is
                    // not the empty string.
                    if (commonFileInfo.FullText != string.Empty)
                    {
                        paramInfo.SubTextPath = targetDirectoryPath + "\\text_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";
                        if(!UnEncryptContent(commonFileInfo.FullText, paramInfo.SubTextPath))
                        {
                            return false;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Debug("SaveDragHtml Save SubTextPath Fail: " + e.Message);
                    return false;
                }
            }
            paramInfoList.Add(paramInfo);
            List<long> listId = ContentSaveHelper.GetInstance().InsertVaule(paramInfoList);
            if (listId == null || listId.Count < 1)
            {
                Logger.Error("[TransferStation] save html to database failed");
                return false;
            }

            // The rich-edit text is rebuilt from the paths in segPath, and the new id is used to
            // check, and possibly replace, each path.
            commonFileInfo.UnicodeRichEditFormat = TransHtmlToQQUnicodeRichEditFormat(listId[0], paramInfo.EachSegPath);
            commonFileInfo.Id = listId[0];
            return true;
        }
        /// <summary>
        /// Wraps text as an element of type 0 inside a CDATA section, so markup characters in the
        /// text need no escaping.
        /// </summary>
        public static string TransTextToQQUnicodeRichEditFormat(string text)
        {
            string str1 = "<EditElement type=\"0\"><![CDATA[";
            string str2 = "]]></EditElement>";
            return str1 + text + str2;
        }

        /// <summary>
        /// Builds an element of type 1 whose filepath attribute holds the path as given, without
        /// escaping.
        /// </summary>
        public static string TransImageToQQUnicodeRichEditFormat(string imagePath)
        {
            string str1 = "<EditElement type=\"1\" imagebiztype=\"0\" textsummary=\"\" filepath=\"";
            string str2 = "\" shortcut = \"\"></EditElement>";
            return str1 + imagePath + str2;
        }

        /// <summary>
        /// Turns a '|'-separated path list into rich-edit elements in the same order: .txt paths
        /// are read and embedded as text, and every other path becomes an image element. Empty
        /// entries, such as the one after the trailing '|', are skipped, as are paths rejected by
        /// ContentSaveHelper.CheckFileDirIsValid, which may also replace a path through ref.
        /// Unreadable text files are left out. An empty segPath gives an empty string.
        /// </summary>
        public static string TransHtmlToQQUnicodeRichEditFormat(long id, string segPath)
        {

            if (String.IsNullOrEmpty(segPath))
            {
                Logger.Error("[TransferStation] seg path is not exist");
                return String.Empty;
            }

            string resultString = String.Empty;
            string[] pathList = segPath.Split('|');
            foreach (var eachPath in pathList)
            {
                string path = eachPath;
                if (!String.IsNullOrEmpty(eachPath))
                {
                    if (!String.IsNullOrEmpty(eachPath) && !ContentSaveHelper.GetInstance().CheckFileDirIsValid(id, ref path))
                    {
                        Logger.Error("[TransferStation] path is not exist");
                        continue;
                    }

                    // The .txt test runs on the path returned by CheckFileDirIsValid, so a
                    // replacement path decides which element type is built.
                    if (path.Contains(".txt"))
                    {
                        try
                        {
                            string content = File.ReadAllText(path);
                            resultString += TransTextToQQUnicodeRichEditFormat(content);
                        }
                        catch
                        {
                            Logger.Error("[TransferStation] read html text failed");
                        }
                    }
                    else
                    {
                        resultString += TransImageToQQUnicodeRichEditFormat(path);
                    }
                }
            }
            return resultString;
        }

        /// <summary>
        /// Wraps elements that are already built in the root element and its Info header; the input
        /// is meant to be output of TransHtmlToQQUnicodeRichEditFormat or of the two element
        /// builders above.
        /// </summary>
        public static string CreateQQUnicodeRichEditFormat(string info)
        {
            string str1 = "<QQRichEditFormat><Info version=\"1001\"></Info>";
            string str2 = "</QQRichEditFormat>";
            return str1 + info + str2;
        }
    }
}
