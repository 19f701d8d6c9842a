/*
 * Appends "Mud : Msg" lines to Log.txt in the StartUri folder, but only when that file already
 * exists.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;

namespace LCD_Service
{
    public class Log
    {
        /// <summary>
        /// The path is built once, when the class is first used.
        /// </summary>
        private static string LogFilePath = ConfigurationManager.AppSettings["StartUri"] + "\\Log.txt";
        public static void Write(string Mud, string Msg)
        {
            // If Log.txt is missing, Write silently does nothing.
            if (!File.Exists(LogFilePath)) return;
            FileStream loFileStream = new FileStream(LogFilePath, FileMode.Append);
            var bytes = Encoding.Default.GetBytes(Mud + " : " + Msg + "\r\n");
            loFileStream.Write(bytes, 0, bytes.Length);
            loFileStream.Flush();
            loFileStream.Close();
        }
    }
}
