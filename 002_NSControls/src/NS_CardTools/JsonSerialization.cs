/*
 * Static helpers that turn objects into JSON and back through two serializers. ObjectToJson and
 * JsonToObject use DataContractJsonSerializer, so the types need data-contract-compatible members.
 * The NJ pair uses Newtonsoft.Json. The DataContract pair catches failures and returns "" or null.
 * The Newtonsoft pair lets exceptions reach the caller.
 */
namespace NS_CardTools
{
    using System;
    using System.IO;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using Newtonsoft.Json;


    public class JsonSerialization
    {
        /// <summary>
        /// .net default json serialization
        /// </summary>
        public static string ObjectToJson<T>(T Object)
        {
            // A null object gives "" rather than the JSON text null.
            if (Object==null) return "";
            try
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
                MemoryStream ms = new MemoryStream();
                ser.WriteObject(ms, Object);
                // The stream is rewound and copied out by its length, then decoded as UTF-8, the
                // encoding WriteObject produces.
                byte[] json = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(json, 0, (int)ms.Length);
                return System.Text.Encoding.UTF8.GetString(json);
            }
            catch(System.Exception ex)
            {
                string strMsg = ex.Message;
                GlobalTools.StripNonEnglish(ref strMsg);
                Log.sm_log.Error("ObjectToJson failed, message: " + strMsg);
                return "";
            }
        }
        public static T JsonToObject<T>(string dataString)
        {
            try
            {
                var ser = new DataContractJsonSerializer(typeof(T));
                var stringStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(dataString));
                return (T)ser.ReadObject(stringStream);
            }
            catch
            {
                // Any failure, including null input rejected by GetBytes, returns null for
                // reference types.
                return (T)((object)null);
            }
        }

        //Newtonsoft.Json
        public static string NJObjectToJson<T>(T Object, bool isIgoreNullValue = false)
        {
            if (isIgoreNullValue)
            {
                // Ignoring nulls also switches to indented output. Without the flag the output is
                // compact and null members are written.
                return JsonConvert.SerializeObject(Object,Formatting.Indented,new JsonSerializerSettings{NullValueHandling = NullValueHandling.Ignore });
            }
            return JsonConvert.SerializeObject(Object);
        }

        public static T NJJsonToObject<T>(string strJson)
        {
            return (T)JsonConvert.DeserializeObject(strJson, typeof(T));
        }
    }
}
