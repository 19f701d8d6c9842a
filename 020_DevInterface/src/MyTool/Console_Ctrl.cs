/*
 * Console writer that can also copy output into a log file in the current directory. The static
 * flags must be set before construction, because the constructor uses them to choose the log file
 * name and whether it is appended to or recreated. Write prints only when showing is on. While
 * bWriteTestResult is set, shown text is also passed to AddText, which writes UTF-8 bytes and
 * flushes on every call.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace MyTool
{
    public class Console_Ctrl
    {
        //2019/07/12 add the flag with upgrade...
        public static bool bWriteTestResult = false;
        public static bool isUpgrade = false;
        public static bool UpgradeDebug_Flag = false;
        public static bool isCheckIC_Status = false;
        public static bool isSendCMD_Mode = false;

        bool m_show;
        bool m_bEnable_log;
        /// <summary>
        /// The log always goes in the directory that is current at construction; the log_path
        /// argument is only checked for being non-empty.
        /// </summary>
        string m_str_log_path=Directory.GetCurrentDirectory();
        FileStream m_fs_log;
        
        public Console_Ctrl(bool log,string log_path,bool show)
        {
            // An empty log_path leaves logging off, so AddText and CloseFile do nothing.
            if (log_path != "")
            {
                m_bEnable_log = log;
                
                // The first flag set wins: isUpgrade, then UpgradeDebug_Flag, then
                // isCheckIC_Status, otherwise the general log name.
                if (isUpgrade)
                    m_str_log_path += @"\Upgrade_Result.txt";
                else if(UpgradeDebug_Flag)
                    m_str_log_path += @"\Upgrade_log.txt";
                else if(isCheckIC_Status)                
                    m_str_log_path += @"\IC_States_Result.txt";                
                else                
                    m_str_log_path += @"\ILI_Tool_Log.txt";                

                if (m_bEnable_log)
                {
                    // The upgrade debug log accumulates across runs; every other log is deleted
                    // and recreated, starting empty.
                    if (UpgradeDebug_Flag)
                        m_fs_log = File.Open(m_str_log_path, FileMode.Append);
                    else
                    {
                        if (File.Exists(m_str_log_path))
                            File.Delete(m_str_log_path);

                        m_fs_log = File.Create(m_str_log_path);
                    }                        
                }
            }

            m_show = show;
        }

        public void Write(string format, params object[] arg)
        {
            if (m_show)
            {
                Console.Write(format, arg);

                //2019/07/12 add the flag with upgrade...
                string str = string.Format(format, arg);
                // Text reaches the file only if it was also shown, because this check sits inside
                // the m_show test.
                if (bWriteTestResult)
                {
                    AddText(str);
                }
            }
        }

        public void AddText(string value)
        {
            if (m_bEnable_log)
            {                
                // GetBytes emits no byte-order mark, so each call appends only the text itself.
                byte[] info = new UTF8Encoding(true).GetBytes(value);
                m_fs_log.Write(info, 0, info.Length);
                // Flushing after each write keeps the file current even if CloseFile is never
                // reached.
                m_fs_log.Flush();
            }
        }

        public void CloseFile()
        {
            if(m_bEnable_log)
                m_fs_log.Close();
        }
    }
}
