/*
 * Shared helpers for the document card UI. They pick a file-type icon for a recent document and
 * turn the user's registry locale into a supported language code. They also measure text for a
 * TextBlock, look up XAML resources with an en_US fallback, read feature switches from application
 * properties and send a usage report through IPCDoc. Icon lookup depends on call order:
 * InitFileIcon or InitFileIconMirror must fill the two static icon tables before GetFileIcon reads
 * them, and because both write the same keys, the later call wins. DateTimeTools converts between
 * Unix-second timestamps and local DateTime values.
 */
using DllCardDoc.IPC;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UIControl.Common;

namespace DllCardDoc.Common
{
    /// <summary>
    /// Stateless static helpers except for the two icon tables, which are filled by the Init
    /// methods and read by GetFileIcon.
    /// </summary>
    public class CommonTools
    {
        private const string common = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/";
        /// <summary>
        /// Exact, case-sensitive value that IsSupportSpecificFun accepts as enabled, so "On" or
        /// "ON" count as off.
        /// </summary>
        private const string switchOn = "on";
        /// <summary>
        /// Pack URIs of icons embedded in the DllCardDoc assembly; GetFileIcon uses the PC set for
        /// local files and the PHONE set for every other progress value.
        /// </summary>
        private const string PC_EXEL = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_recent_documents_PC_excel.png";
        private const string PC_PDF = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_recent_documents_PC_pdf.png";
        private const string PC_PPT = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_recent_documents_PC_PPT.png";
        private const string PC_WORD = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_recent_documents_PC_word.png";
        private const string PC_TXT = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_recent_documents_PC_txt.png";
        private const string PC_UNKNOWN = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_recent_documents_PC_unknown.png";
        private const string PHONE_EXEL = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_recent_documents_phone_excel.png";
        private const string PHONE_PDF = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_recent_documents_phone_pdf.png";
        private const string PHONE_PPT = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_recent_documents_phone_PPT.png";
        private const string PHONE_WORD = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_recent_documents_phone_word.png";
        private const string PHONE_TXT = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_recent_documents_phone_txt.png";
        private const string PHONE_UNKNOWN = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_recent_documents_phone_unknown.png";

        /// <summary>
        /// Mirror variants that InitFileIconMirror stores under the same extension keys, replacing
        /// the plain set if it was loaded first.
        /// </summary>
        private const string PC_EXEL_MIRROR = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_mirror_recent_documents_PC_excel.png";
        private const string PC_PDF_MIRROR = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_mirror_recent_documents_PC_pdf.png";
        private const string PC_PPT_MIRROR = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_mirror_recent_documents_PC_PPT.png";
        private const string PC_WORD_MIRROR = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_mirror_recent_documents_PC_word.png";
        private const string PC_TXT_MIRROR = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_mirror_recent_documents_PC_txt.png";
        private const string PC_UNKNOWN_MIRROR = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_mirror_recent_documents_PC_unknown.png";
        private const string PHONE_EXEL_MIRROR = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_mirror_recent_documents_phone_excel.png";
        private const string PHONE_PDF_MIRROR = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_mirror_recent_documents_phone_pdf.png";
        private const string PHONE_PPT_MIRROR = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_mirror_recent_documents_phone_PPT.png";
        private const string PHONE_WORD_MIRROR = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_mirror_recent_documents_phone_word.png";
        private const string PHONE_TXT_MIRROR = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_mirror_recent_documents_phone_txt.png";
        private const string PHONE_UNKNOWN_MIRROR = "pack://application:,,,/DllCardDoc;component/Resources/Image/40x40/ic_mirror_recent_documents_phone_unknown.png";

        /// <summary>
        /// Held by GetFileIcon while it reads the icon tables.
        /// </summary>
        private static object icon_locker = new object();
        private static Dictionary<String, BitmapSource> dictionary_icon = new Dictionary<String, BitmapSource>();
        private const int ICON_WIDTH = 56;
        private const int ICON_HEIGHT = 56;
        private const int GET_ICON_RETRY_TIMES = 3;
        /// <summary>
        /// Index just past the leading period of an extension, so ".pdf".Substring(1) gives "pdf".
        /// </summary>
        private const int PERIOD_POSITION = 1;

        /// <summary>
        /// Entry points of MessageCenterUITrans.dll, called with the StdCall convention and ANSI
        /// strings.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void SendRefreshMessageRequire(UInt32 moduleId);

        /// <summary>
        /// The caller passes a 1024-byte buffer for the native side to fill with ANSI text; the
        /// result is marshalled as a one-byte boolean (I1).
        /// </summary>
        [DllImport("MessageCenterUITrans.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool GetPrivacyStatementLink([MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)] byte[] url, int urlLen = 1024);

        [DllImport("MessageCenterUITrans.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "IsITVersion")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool IsITVersion();

        /// <summary>
        /// Extension-to-icon tables keyed as "*.ext" in lower case plus "unknown". Until an Init
        /// method runs they are empty, and GetFileIcon's "unknown" lookup would throw
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<String, BitmapSource> fileIconPC = new Dictionary<String, BitmapSource>();
        private static Dictionary<String, BitmapSource> fileIconPhone = new Dictionary<String, BitmapSource>();

        /// <summary>
        /// Progress value that GetFileIcon reads as a local PC file; any other value selects the
        /// phone icons.
        /// </summary>
        public const Int32 LOCAL_FILE_PROGRESS = 100;

        /// <summary>
        /// Win32 registry APIs for watching a key for changes and opening and closing keys;
        /// RegOpenKey takes hKey as a uint so a predefined root key value can be passed directly.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern Int32 RegNotifyChangeKeyValue(IntPtr hKey, bool bWatchSubtree, int dwNotifyFilter, IntPtr hEvent, bool fAsynchronus);

        [DllImport("advapi32.dll", EntryPoint = "RegOpenKey")]
        public static extern Int32 RegOpenKey(uint hKey, string lpSubKey, ref IntPtr phkResult);

        [DllImport("advapi32.dll", EntryPoint = "RegCloseKey")]
        public static extern int RegCloseKey(IntPtr hKey);

        /// <summary>
        /// Loads the plain icon set: 17 keys per table covering Excel, PDF, PowerPoint, Word and
        /// text extensions plus "unknown". Each entry gets its own BitmapImage even when several
        /// extensions share one URI.
        /// </summary>
        public static void InitFileIcon() {
            UIControl.Common.LogTools.LOGGER_DEBUG("Init all files icon.");
            fileIconPC["*.xlsx"] = new BitmapImage(new Uri(PC_EXEL));
            fileIconPC["*.xls"] = new BitmapImage(new Uri(PC_EXEL));
            fileIconPC["*.xlsm"] = new BitmapImage(new Uri(PC_EXEL));
            fileIconPC["*.xlt"] = new BitmapImage(new Uri(PC_EXEL));
            fileIconPC["*.xltx"] = new BitmapImage(new Uri(PC_EXEL));
            fileIconPC["*.xltm"] = new BitmapImage(new Uri(PC_EXEL));
            fileIconPC["*.pdf"] = new BitmapImage(new Uri(PC_PDF));
            fileIconPC["*.pptx"] = new BitmapImage(new Uri(PC_PPT));
            fileIconPC["*.ppt"] = new BitmapImage(new Uri(PC_PPT));
            fileIconPC["*.docx"] = new BitmapImage(new Uri(PC_WORD));
            fileIconPC["*.doc"] = new BitmapImage(new Uri(PC_WORD));
            fileIconPC["*.dot"] = new BitmapImage(new Uri(PC_WORD));
            fileIconPC["*.dotx"] = new BitmapImage(new Uri(PC_WORD));
            fileIconPC["*.dotm"] = new BitmapImage(new Uri(PC_WORD));
            fileIconPC["*.docm"] = new BitmapImage(new Uri(PC_WORD));
            fileIconPC["*.txt"] = new BitmapImage(new Uri(PC_TXT));
            fileIconPC["unknown"] = new BitmapImage(new Uri(PC_UNKNOWN));

            fileIconPhone["*.xlsx"] = new BitmapImage(new Uri(PHONE_EXEL));
            fileIconPhone["*.xls"] = new BitmapImage(new Uri(PHONE_EXEL));
            fileIconPhone["*.xlsm"] = new BitmapImage(new Uri(PHONE_EXEL));
            fileIconPhone["*.xlt"] = new BitmapImage(new Uri(PHONE_EXEL));
            fileIconPhone["*.xltx"] = new BitmapImage(new Uri(PHONE_EXEL));
            fileIconPhone["*.xltm"] = new BitmapImage(new Uri(PHONE_EXEL));
            fileIconPhone["*.pdf"] = new BitmapImage(new Uri(PHONE_PDF));
            fileIconPhone["*.pptx"] = new BitmapImage(new Uri(PHONE_PPT));
            fileIconPhone["*.ppt"] = new BitmapImage(new Uri(PHONE_PPT));
            fileIconPhone["*.docx"] = new BitmapImage(new Uri(PHONE_WORD));
            fileIconPhone["*.doc"] = new BitmapImage(new Uri(PHONE_WORD));
            fileIconPhone["*.dot"] = new BitmapImage(new Uri(PHONE_WORD));
            fileIconPhone["*.dotx"] = new BitmapImage(new Uri(PHONE_WORD));
            fileIconPhone["*.dotm"] = new BitmapImage(new Uri(PHONE_WORD));
            fileIconPhone["*.docm"] = new BitmapImage(new Uri(PHONE_WORD));
            fileIconPhone["*.txt"] = new BitmapImage(new Uri(PHONE_TXT));
            fileIconPhone["unknown"] = new BitmapImage(new Uri(PHONE_UNKNOWN));
        }

        /// <summary>
        /// Loads the mirror icon set under the same 17 keys as InitFileIcon, overwriting whatever
        /// is there, so the last Init call decides which set GetFileIcon returns.
        /// </summary>
        public static void InitFileIconMirror() {
            UIControl.Common.LogTools.LOGGER_DEBUG("Init all files mirror icon.");
            fileIconPC["*.xlsx"] = new BitmapImage(new Uri(PC_EXEL_MIRROR));
            fileIconPC["*.xls"] = new BitmapImage(new Uri(PC_EXEL_MIRROR));
            fileIconPC["*.xlsm"] = new BitmapImage(new Uri(PC_EXEL_MIRROR));
            fileIconPC["*.xlt"] = new BitmapImage(new Uri(PC_EXEL_MIRROR));
            fileIconPC["*.xltx"] = new BitmapImage(new Uri(PC_EXEL_MIRROR));
            fileIconPC["*.xltm"] = new BitmapImage(new Uri(PC_EXEL_MIRROR));
            fileIconPC["*.pdf"] = new BitmapImage(new Uri(PC_PDF_MIRROR));
            fileIconPC["*.pptx"] = new BitmapImage(new Uri(PC_PPT_MIRROR));
            fileIconPC["*.ppt"] = new BitmapImage(new Uri(PC_PPT_MIRROR));
            fileIconPC["*.docx"] = new BitmapImage(new Uri(PC_WORD_MIRROR));
            fileIconPC["*.doc"] = new BitmapImage(new Uri(PC_WORD_MIRROR));
            fileIconPC["*.dot"] = new BitmapImage(new Uri(PC_WORD_MIRROR));
            fileIconPC["*.dotx"] = new BitmapImage(new Uri(PC_WORD_MIRROR));
            fileIconPC["*.dotm"] = new BitmapImage(new Uri(PC_WORD_MIRROR));
            fileIconPC["*.docm"] = new BitmapImage(new Uri(PC_WORD_MIRROR));
            fileIconPC["*.txt"] = new BitmapImage(new Uri(PC_TXT_MIRROR));
            fileIconPC["unknown"] = new BitmapImage(new Uri(PC_UNKNOWN_MIRROR));

            fileIconPhone["*.xlsx"] = new BitmapImage(new Uri(PHONE_EXEL_MIRROR));
            fileIconPhone["*.xls"] = new BitmapImage(new Uri(PHONE_EXEL_MIRROR));
            fileIconPhone["*.xlsm"] = new BitmapImage(new Uri(PHONE_EXEL_MIRROR));
            fileIconPhone["*.xlt"] = new BitmapImage(new Uri(PHONE_EXEL_MIRROR));
            fileIconPhone["*.xltx"] = new BitmapImage(new Uri(PHONE_EXEL_MIRROR));
            fileIconPhone["*.xltm"] = new BitmapImage(new Uri(PHONE_EXEL_MIRROR));
            fileIconPhone["*.pdf"] = new BitmapImage(new Uri(PHONE_PDF_MIRROR));
            fileIconPhone["*.pptx"] = new BitmapImage(new Uri(PHONE_PPT_MIRROR));
            fileIconPhone["*.ppt"] = new BitmapImage(new Uri(PHONE_PPT_MIRROR));
            fileIconPhone["*.docx"] = new BitmapImage(new Uri(PHONE_WORD_MIRROR));
            fileIconPhone["*.doc"] = new BitmapImage(new Uri(PHONE_WORD_MIRROR));
            fileIconPhone["*.dot"] = new BitmapImage(new Uri(PHONE_WORD_MIRROR));
            fileIconPhone["*.dotx"] = new BitmapImage(new Uri(PHONE_WORD_MIRROR));
            fileIconPhone["*.dotm"] = new BitmapImage(new Uri(PHONE_WORD_MIRROR));
            fileIconPhone["*.docm"] = new BitmapImage(new Uri(PHONE_WORD_MIRROR));
            fileIconPhone["*.txt"] = new BitmapImage(new Uri(PHONE_TXT_MIRROR));
            fileIconPhone["unknown"] = new BitmapImage(new Uri(PHONE_UNKNOWN_MIRROR));
        }

        /// <summary>
        /// Picks the table from progress, then builds the key "*" plus the lower-cased extension.
        /// For example, "Report.PDF" with progress 100 gives "*.pdf" in the PC table. A name with
        /// no extension gives "*", which is not a key, so it falls through to "unknown".
        /// </summary>
        public static BitmapSource GetFileIcon(string fileName, uint progress) {
            Dictionary<String, BitmapSource> fileIcon;
            if(progress == LOCAL_FILE_PROGRESS) {
                fileIcon = fileIconPC;
                LogTools.LOGGER_DEBUG("This file is PC file.");
            } else {
                fileIcon = fileIconPhone;
                LogTools.LOGGER_DEBUG("This file is Phone file.");
            }

            lock (icon_locker) {
                // A null or empty name returns the "unknown" icon of the table already chosen, so
                // it still honours the PC/phone split.
                if (String.IsNullOrEmpty(fileName)) {
                    LogTools.LOGGER_ERROR("filename is null or empty");
                    return fileIcon["unknown"];
                }
                String extension = "*";
                try {
                    // GetExtension can throw on a malformed path; the catch returns the "unknown"
                    // icon instead of letting the exception escape.
                    extension += System.IO.Path.GetExtension(fileName)?.ToLower();
                } catch (Exception) {
                    LogTools.LOGGER_ERROR("EXCEPTION,invalid file name: " + fileName);
                    return fileIcon["unknown"];
                }

                if (fileIcon.ContainsKey(extension)) {
                    return fileIcon[extension];
                } else {
                    return fileIcon["unknown"];
                }
            }
        }


        /// <summary>
        /// Reads LocaleName from HKCU\Control Panel\International, normalises it with
        /// FormatLanguage and falls back to "en_US" whenever the result is not in
        /// IsSupportLanguage's list.
        /// </summary>
        public static String GetCurrentLanguage() {
            String language = String.Empty;
            RegistryKey key = Registry.CurrentUser;
            // If the subkey is missing, language stays empty, and FormatLanguage maps that to
            // "en_US".
            RegistryKey key1 = key.OpenSubKey(@"Control Panel\International", true);
            if (key1 != null) {
                // Convert.ToString turns a missing value (null) into an empty string, which takes
                // the same "en_US" path.
                language = Convert.ToString(key1.GetValue("LocaleName"));
                key1.Close();
            }
            key.Close();
            String formatLanguage = FormatLanguage(language);
            if (!IsSupportLanguage(formatLanguage)) {
                formatLanguage = "en_US";
            }

            return formatLanguage;
        }

        /// <summary>
        /// Turns a BCP-47 style name into lower-case language, underscore, upper-case region.
        /// Example: "zh-Hans-CN" becomes "ZH_HANS_CN", splits at the first underscore and yields
        /// "zh_HANS_CN", which GetCurrentLanguage then rejects as unsupported.
        /// </summary>
        public static String FormatLanguage(String language) {
            if (language == String.Empty) return "en_US";
            // Upper-casing the whole string first makes the region part upper case; only the
            // language part is lowered again below.
            String stringLanuage = language.Replace("-", "_").ToUpper();
            int nPos = stringLanuage.IndexOf("_");
            // A bare language such as "de" has no region separator and is mapped to "en_US", not
            // to a regional variant.
            if (nPos == -1) {
                return "en_US";
            }
            String strLeftLocale = stringLanuage.Substring(0, nPos).ToLower();
            // Substring from nPos keeps the underscore, so "ZH" + "_CN" rejoins as "zh_CN".
            String strRightCountry = stringLanuage.Substring(nPos);
            stringLanuage = strLeftLocale + strRightCountry;
            // Every Arabic region is folded into "ar_SA"; "ar_EG" becomes "ar_SA". Kazakh-region
            // Russian is mapped to "ru_RU".
            if (stringLanuage.StartsWith("ar_")) {
                stringLanuage = "ar_SA";
            } else if (stringLanuage == "ru_KZ") {
                stringLanuage = "ru_RU";
            }

            return stringLanuage;
        }

        /// <summary>
        /// Exact, case-sensitive match against the fixed list of codes; anything else, including an
        /// empty string, returns false.
        /// </summary>
        public static bool IsSupportLanguage(String language) {
            switch (language) {
                case "en_US":
                case "en_GB":
                case "zh_CN":
                case "es_ES":
                case "es_MX":
                case "fr_FR":
                case "fr_CA":
                case "de_DE":
                case "pt_PT":
                case "zz_ZX":
                case "ru_RU":
                case "ar_SA":
                case "tr_TR":
                case "ja_JP":
                case "it_IT":
                case "ko_KR":
                case "nb_NO":
                case "pl_PL":
                case "th_TH":
                case "cs_CZ":
                case "da_DK":
                case "nl_NL":
                case "el_GR":
                case "sv_SE":
                case "fi_FI":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Starts at 1, so if the IPC read leaves the value unchanged, recording counts as on. Only
        /// a stored value of exactly 1 returns true; 0, 2 or -1 return false.
        /// </summary>
        public static bool GetAutoRecordDocValue(){
            Int32 record_doc_value = 1;
            IPCDoc.GetCurUserRegistInt(@"\Software\Galvorio\PCManager\setting", "recorddocs", ref record_doc_value);
            return record_doc_value == 1 ? true : false;
        }

        /// <summary>
        /// Returns FormattedText built with the TextBlock's font settings and wrapped at
        /// limit_width, so callers can read the resulting Width and Height to see how the content
        /// would lay out.
        /// </summary>
        public static FormattedText GetNormalStringSize(string content,TextBlock textblock,double limit_width){
            Typeface typeface = null;
            try{
                typeface = new Typeface(textblock.FontFamily,textblock.FontStyle,textblock.FontWeight,textblock.FontStretch);
            }catch(Exception exception){
                // If the Typeface cannot be built from the TextBlock's family, a default
                // FontFamily is used with the same style, weight and stretch, so measurement still
                // returns a result.
                typeface = new Typeface(new FontFamily(),textblock.FontStyle,textblock.FontWeight,textblock.FontStretch);
                LogTools.LOGGER_ERROR("GetNormalStringWidth exception=["+exception.Message+"]");
            }
            // The brush does not affect size; the TextBlock's PixelsPerDip makes the measurement
            // match the monitor's DPI scaling.
            FormattedText formatted_text = new FormattedText(content,Thread.CurrentThread.CurrentCulture,System.Windows.FlowDirection.LeftToRight,typeface,textblock.FontSize,Brushes.Black,
            VisualTreeHelper.GetDpi(textblock).PixelsPerDip);
            // Setting MaxTextWidth makes the text wrap, so a long string grows in Height instead
            // of Width.
            formatted_text.MaxTextWidth = limit_width;
            return formatted_text;
        }


        /// <summary>
        /// Returns the application resource for the key. If the key is not found, it loads
        /// Xaml/en_US.xaml and returns that dictionary's entry, or an empty string when that file
        /// lacks it too.
        /// </summary>
        public static object GetResourceValue(object resourceKey) {

            if (Application.Current.TryFindResource(resourceKey) == null) {
                // The English dictionary is loaded again on every miss; no copy is kept between
                // calls.
                ResourceDictionary new_resource_dictionary = Application.LoadComponent(new Uri(@"Xaml/en_US.xaml", UriKind.Relative)) as ResourceDictionary;
                if (new_resource_dictionary != null && new_resource_dictionary[resourceKey] != null) {
                    return new_resource_dictionary[resourceKey];
                } else {
                    return "";
                }
            }
            return Application.Current.TryFindResource(resourceKey);
        }

        /// <summary>
        /// Returns the application property as a string, or an empty string when it is absent, so
        /// callers need no null check.
        /// </summary>
        private static string GetValueFromAppKey(string key) {
            Object val = Application.Current.Properties[key];
            if (val == null) {
                return "";
            }

            return val.ToString();
        }

        /// <summary>
        /// True only when the application property for key converts to exactly "on".
        /// </summary>
        public static bool IsSupportSpecificFun(string key) {
            string val = GetValueFromAppKey(key);
            return (val == switchOn);
        }

        /// <summary>
        /// Returns the lower-case extension without its period, for example "Notes.TXT" gives
        /// "txt". A name with no extension gives an empty string, and a null name gives null
        /// because GetExtension returns null.
        /// </summary>
        private static string GetFileExtension(string fileName) {
            string suffix = "";
            try {
                suffix = System.IO.Path.GetExtension(fileName)?.ToLower();
                // The null-conditional check skips Substring on a null suffix; the length test
                // keeps an empty extension unchanged.
                if (suffix?.Length >= PERIOD_POSITION) {
                    suffix = suffix.Substring(PERIOD_POSITION);
                }

                return suffix;
            } catch (Exception ex) {
                LogTools.LOGGER_ERROR("Get Extension fail HResult : " + ex.HResult);
            }
            return suffix;
        }

        /// <summary>
        /// Sends a usage report with the recording mode as its integer value and the file suffix.
        /// For example, a mode whose value is 1 and "a.pdf" give
        /// {"recordingMode":"1","suffix":"pdf"}.
        /// </summary>
        public static void ReportDocumented(ConstDefine.RECORDINGMODE mode, string fileName)
        {
            Dictionary<string, string> keyPairList = new Dictionary<string, string>
            {
                {"recordingMode", Convert.ToInt32(mode).ToString()},
                {"suffix", GetFileExtension(fileName)}
            };
            ReportMsg(ConstDefine.REFRESH_DOC, keyPairList);
        }

        /// <summary>
        /// Builds a flat JSON-style object with every key and value quoted as a string, in the
        /// dictionary's enumeration order, logs it and passes it to IPCDoc.DataReport under msgId.
        /// </summary>
        private static void ReportMsg(string msgId, Dictionary<string, string> keyPairs)
        {
            string reportMsg = "{";
            foreach (KeyValuePair<string, string> keyPair in keyPairs)
            {
                // Each pair is written with a trailing comma; values are inserted as they are,
                // without escaping.
                reportMsg = reportMsg + "\"" + keyPair.Key + "\"" + ":" + "\"" + keyPair.Value + "\"" + ",";
            }
            // Drops the comma after the last pair before the closing brace is added.
            reportMsg = reportMsg.Remove(reportMsg.Length - 1);
            reportMsg += "}";
            LogTools.LOGGER_DEBUG("[ReportMsg] msg ：" + reportMsg + " msgId:" + msgId);
            
            IPCDoc.DataReport(msgId, reportMsg);
        }        
    }

    /// <summary>
    /// Seconds-per-unit and tick constants used by the conversions below; one .NET tick is 100
    /// nanoseconds, so a second is 10,000,000 ticks.
    /// </summary>
    public class DateTimeTools {
        public static readonly long TOTAL_SECOND_ONE_MINUTE = 60;

        public static readonly long TOTAL_SECOND_ONE_HOUR = 60 * 60;

        public static readonly long TOTAL_SECOND_PER_DAY = 60 * 60 * 24;

        /// <summary>
        /// Milliseconds in a day: 86,400,000.
        /// </summary>
        public static readonly long TOTAL_MILLION_SECOND_PER_DAY = 60 * 60 * 24 * 1000;

        public static readonly long TICKS_PER_SECOND = 10000000L;

        public static readonly long TICKS_PER_MILLISECOND = 10000L;

        /// <summary>
        /// Converts seconds since the Unix epoch to a local DateTime by adding the seconds, as
        /// ticks, to the epoch converted with ToLocalTime.
        /// </summary>
        public static DateTime GetDateTimeFromSec(Int64 timeStamp) {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // One hour is added whenever the timestamp's own instant falls in daylight saving
            // time. For example, 86400 outside DST gives startTime plus one day; a timestamp
            // inside DST gets one extra hour.
            if (TimeZoneInfo.Local.IsDaylightSavingTime(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timeStamp))) {
                timeStamp += TOTAL_SECOND_ONE_HOUR;
            }
            // Seconds become ticks, so 60 gives 600,000,000 ticks, one minute after startTime.
            Int64 newTime = timeStamp * TICKS_PER_SECOND;
            TimeSpan toNow = new TimeSpan(newTime);
            return startTime.Add(toNow);
        }

        /// <summary>
        /// Returns local midnight of today as a count of seconds since the epoch converted with
        /// ToLocalTime.
        /// </summary>
        public static Int64 GetNowZeroTimestampWithSec() {
            // Built from year, month and day only, so the time of day is dropped.
            DateTime nowDt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            TimeSpan toNow = nowDt.Subtract(dtStart);
            // Integer division drops any fraction of a second left in the tick count.
            return toNow.Ticks / TICKS_PER_SECOND;
        }
    }
}
