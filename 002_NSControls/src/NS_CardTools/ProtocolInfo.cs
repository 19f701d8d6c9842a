/*
 * Parses a dash-separated protocol record into version, isToTMS, status and time, and ToString
 * writes the four-part form back. The number of parts selects the layout. One part is a bare
 * status, three add version and isToTMS in front, four add a time, and more than four use the
 * current time. A null string or a two-part string leaves every field at its default.
 */
using System;

namespace NS_CardTools
{
    public class ProtocolInfo
    {
        public ProtocolInfo(string strValue)
        {
            if (strValue == null)
            {
                return;
            }
            string[] strInfo = strValue.Split(new[] { '-' });
            if (strInfo.Length == 1)
            {
                version = "20210707";
                isToTMS = 0;
                // This parse is outside any try, so a non-numeric single part throws
                // FormatException to the caller.
                status = (ProtocolStatus)int.Parse(strInfo[0]);
                try
                {
                    DateTime.TryParse("2021-11-20 10:53:43", out time);
                }
                catch
                {
                }
            }
            else if (strInfo.Length == 3)
            {
                version = strInfo[0];
                isToTMS = int.Parse(strInfo[1]);
                try
                {
                    // A bad status is swallowed here and status stays at its default of 0. A bad
                    // isToTMS on the line above still throws.
                    status =(ProtocolStatus)int.Parse(strInfo[2]);
                    DateTime.TryParse("2021-11-20 10:53:43", out time);
                }
                catch
                {
                }
            }
            else if (strInfo.Length == 4)
            {
                version = strInfo[0];
                isToTMS = int.Parse(strInfo[1]);
                status = (ProtocolStatus)int.Parse(strInfo[2]);
                try
                {
                    // If the time cannot be parsed, it falls back to now, and the rejected text is
                    // logged together with the system language.
                    time = DateTime.Parse(strInfo[3], System.Globalization.CultureInfo.InvariantCulture);
                }
                catch(Exception ex)
                {
                    time = DateTime.Now;
                    string _lang = GlobalTools.getSystemLanguage();
                    Log.sm_log.Error("version is :" + strInfo[3] + " erro message : " + ex.Message + " current language :" + _lang);
                }
            }
            else if (strInfo.Length > 4)
            {
                // An empty first part, as in input starting with '-', keeps the default version
                // and isToTMS 0, but status is still read from the third part.
                if (string.IsNullOrEmpty(strInfo[0]))
                {
                    version = "20210707";
                    isToTMS = 0;
                    status = (ProtocolStatus)int.Parse(strInfo[2]);
                    time = DateTime.Now;
                }
                else
                {
                    version = strInfo[0];
                    isToTMS = int.Parse(strInfo[1]);
                    status = (ProtocolStatus)int.Parse(strInfo[2]);
                    time = DateTime.Now;
                }

            }
        }
        public ProtocolStatus status;
        public string version;
        public int isToTMS;
        public DateTime time;
        public override string ToString()
        {
             // The escaped slashes stay literal under any culture, and the time text contains no
             // '-'. The output therefore splits back into four parts, whose time the
             // invariant-culture DateTime.Parse can read again.
             return string.Format("{0}-{1}-{2}-{3}",version,isToTMS,  ((int)status).ToString(), time.ToString("yyyy\\/MM\\/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
