/*
 * Decides whether this machine qualifies for an install step, using a device type string filled in
 * by a native call. The answer is returned as an int taken from ProductSupportResults: 1 when
 * supported, 0 when not. One check compares the type with a single fixed name, and the other looks
 * it up in an XML list stored beside the executing assembly. Every failure is logged and mapped to
 * 0, so callers get a plain exit-style code instead of an exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace InstallPre
{
    internal class ProductSupportCheck
    {
        public enum ProductSupportResults : int
        {
            Unsupported = 0,
            Supported = 1
        }

        /// <summary>
        /// The native side fills the buffer it is given. The len argument tells it the capacity,
        /// which matches the 1024-character StringBuilder that each caller allocates.
        /// </summary>
        [DllImport(@"BasicSdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern void GetDeviceType([Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder deviceType, int len);


        public static int NeedsInstallThpService()
        {
            try
            {
                StringBuilder deviceType = new StringBuilder(1024);
                GetDeviceType(deviceType, 1024);
                string typeName = deviceType.ToString();
                Logger.Log("Device type: " + typeName);
                // The match is against one name and ignores case. Any other type, including an
                // empty one, yields Unsupported.
                return "Dirac".Equals(typeName, StringComparison.InvariantCultureIgnoreCase) ? (int)ProductSupportResults.Supported : (int)ProductSupportResults.Unsupported;
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while getting device type, exception message:" + e.Message);
                return (int)ProductSupportResults.Unsupported;
            }
        }

        public static int ShouldInstallPenKit()
        {
            try
            {
                StringBuilder deviceType = new StringBuilder(1024);
                GetDeviceType(deviceType, 1024);
                string typeName = deviceType.ToString();
                Logger.Log("Device type: " + typeName);
                return IsDeviceMatched(typeName) ? (int)ProductSupportResults.Supported : (int)ProductSupportResults.Unsupported;
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while getting device type, exception message:" + e.Message);
                return (int)ProductSupportResults.Unsupported;
            }
        }

        /// <summary>
        /// Returns true only if the trimmed device type equals, ignoring case, the trimmed inner
        /// text of some Machine element under the MachineList root of PenKitSetupConfig.xml. A
        /// blank type, a missing file or a load error gives false. For example, " abc " matches
        /// &lt;Machine&gt;ABC&lt;/Machine&gt;.
        /// </summary>
        private static bool IsDeviceMatched(string deviceType)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(deviceType))
                {
                    return false;
                }
                string setupConfigFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "PenKitSetupConfig.xml");
                if (!File.Exists(setupConfigFile))
                {
                    return false;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(setupConfigFile);
                var machineNodes = doc.SelectNodes("/MachineList/Machine");
                if (machineNodes == null)
                {
                    return false;
                }
                foreach (XmlNode machineNode in machineNodes)
                {
                    if (deviceType.Trim().Equals(machineNode.InnerText?.Trim(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                Logger.Log(e.GetType().Name + " thrown while finding device type, exception message:" + e.Message);
                return false;
            }
        }
    }
}
