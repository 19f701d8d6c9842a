/*
 * Provides a call into the native DataReport export of LibDFSSearch.dll and a generic helper that
 * turns any data-contract object into a JSON string. The two members are independent, so a caller
 * may serialize a payload and pass the result as the message.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Text;

namespace FenlaNor.Infrastructure.Helper
{
    public class WebDataReporter
    {
        /// <summary>
        /// Both arguments are marshalled as UTF-16 wide strings, and a DllNotFoundException is
        /// thrown at first call if the library cannot be found.
        /// </summary>
        [DllImport("LibDFSSearch.dll", EntryPoint = "DataReport")]
        public static extern void DataReport([MarshalAs(UnmanagedType.LPWStr)] string id, [MarshalAs(UnmanagedType.LPWStr)] string msg);

        public WebDataReporter()
        {

        }

        public static string Serialize<T>(T obj)
        {
            string result = string.Empty;
            var js = new DataContractJsonSerializer(typeof(T));
            using (var msstream = new MemoryStream())
            {
                js.WriteObject(msstream, obj);
                // Rewinds the stream after writing, so ReadToEnd returns the JSON rather than an
                // empty string.
                msstream.Position = 0;
                using (var msreader = new StreamReader(msstream, Encoding.UTF8))
                {
                    result = msreader.ReadToEnd();
                    msreader.Close();
                    msstream.Close();
                }
            }
            return result;
        }
    }
}
