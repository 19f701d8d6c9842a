/*
 * Finds where the machine is from several sources: the public IP from an HTTP service or from
 * curl, a local DNS address, GPS coordinates, or an address stored in configuration.xml in the
 * application base directory. Address is the record these calls return. Its string fields start
 * empty, and statu names the source that filled it. The methods are independent static calls. The
 * only state they share is the lazily created watcher and the curl busy flag. Most failures are
 * swallowed and come back as empty strings, an empty Address or false, not as exceptions.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;
using System.Xml.Linq;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Device.Location;

namespace NS_CardTools
{
    /// <summary>
    /// Set by the getters to name the source. Default is also the value a new Address starts with.
    /// </summary>
    public enum AddressStatus
    {
        IP,
        LonLat,
        Address,
        LastAdress,
        Default
    }

    public class Address
    {
        public AddressStatus statu=AddressStatus.Default;

        public string Ip;
        public string lonLat;
        public string lon;
        public string lat;
        public string country;
        public string province;
        public string city;
        public string district;

        /// <summary>
        /// Starting every field at "" means callers can test Length without a null check, unless a
        /// field is later assigned null.
        /// </summary>
        public Address()
        {
            Ip = "";
            lonLat = "";
            lon = "";
            lat = "";
            country = "";
            province = "";
            city = "";
            district = "";
        }

        /// <summary>
        /// Reports which fields are present, not their values. Each of country, province, city,
        /// district and Ip adds "has X;" when it is non-empty, or "X=null;" when it is null or
        /// empty. For example, a new Address gives
        /// "country=null;province=null;city=null;district=null;IP = null".
        /// </summary>
        public string text()
        {
            string text = "";
            if (country != null && country.Length > 0) { text += "has country;"; } else { text += "country=null;"; }
            if (province!=null && province.Length > 0) { text += "has province;"; } else { text += "province=null;"; }
            if (city != null && city.Length > 0) { text += "has city;"; } else { text += "city=null;"; }
            if (district != null && district.Length > 0) { text += "has district;"; } else { text += "district=null;"; }
            if (Ip != null && Ip.Length > 0) { text += "has IP;"; } else { text += "IP = null"; }
            return text;
        }

        /// <summary>
        /// Copies all nine fields, statu included, into a new instance.
        /// </summary>
        public Address Clone()
        {
            return new Address()
            {
                statu = this.statu,
                Ip = this.Ip,
                lonLat = this.lonLat,
                lon = this.lon,
                lat = this.lat,
                country = this.country,
                province = this.province,
                city = this.city,
                district = this.district
            };
        }
    }

    public class HwGetAddress
    {
        /// <summary>
        /// A single watcher is shared by every call and created when position is first asked for;
        /// it is held as object so the class loads where System.Device is absent (Mono runs the
        /// tests).
        /// </summary>
        private static object sm_watcher = null;
        /// <summary>
        /// Creates the watcher on first access with default accuracy and returns that same instance
        /// afterwards.
        /// </summary>
        private static GeoCoordinateWatcher watcher
        {
            get
            {
                if (sm_watcher == null)
                {
                    sm_watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);
                }
                return (GeoCoordinateWatcher)sm_watcher;
            }
        }

        private static bool isLocalIP(string ip)
        {
            if (ip == null)
            {
                return true;
            }
            if (ip.Contains("127.0.0.1"))
            {
                return true;
            }
            if (ip.StartsWith("10."))
            {
                return true;
            }
            if (ip.StartsWith("192.168."))
            {
                return true;
            }
            if (ip.StartsWith("172."))
            {
                string ipPart = ip.Split('.').ElementAt(1);
                int ipPartInt = 0;
                try
                {
                    ipPartInt = int.Parse(ipPart);
                }
                catch
                {
                    return true;//if exception,set it to local address
                }
                if (ipPartInt >= 16 && ipPartInt <= 31)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// While false, a new CurlIfconfig call returns "" at once instead of starting a second
        /// curl process.
        /// </summary>
        private static bool curlFinished = true;

        /// <summary>
        /// Runs curl.exe against ifconfig.io and reads its standard output. It returns the first
        /// dotted-quad found, or "" when there is none or another call is still running. The
        /// elapsed time is logged.
        /// </summary>
        public static string CurlIfconfig()
        {
            if (!curlFinished)
            {
                return "";
            }
            curlFinished = false;
            Process cmd = new Process();
            var timeStart = DateTime.Now;
            cmd.StartInfo.UseShellExecute = false;
            cmd.StartInfo.CreateNoWindow = true;
            cmd.StartInfo.RedirectStandardOutput = true;
            cmd.StartInfo.FileName = "curl.exe";
            cmd.StartInfo.Arguments = " ifconfig.io";
            cmd.Start();

            string result = "";
            // The output is read in the background; if curl has not closed it within 5 seconds,
            // curl is stopped and the result stays empty.
            var readTask = cmd.StandardOutput.ReadToEndAsync();
            if (readTask.Wait(5000))
            {
                result += readTask.Result;
            }
            else
            {
                try { cmd.Kill(); } catch { }
            }
            // After a read or a kill, waits up to another 5 seconds for the process to exit.
            cmd.WaitForExit(5000);
            Match match = Regex.Match(result, @"(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})");
            var interval=(DateTime.Now - timeStart).TotalMilliseconds;
            Log.sm_log.Info("curl result:" + result+",curl cmd took miliseconds:"+interval.ToString());
            curlFinished = true;

            if (match.Success)
            {
                result = match.Value;
                return result;
            }
            else
            {
                Log.sm_log.Warn("Get IP with invalid format:" + result);
                return "";
            }
        }
        
        private static bool IsValidIP(string ip)
        {
            Match match = Regex.Match(ip, @"(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})");//ipv4

            if (match.Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 1.get ip from internet.
        /// 2.return null or "" when get failed 
        /// </summary>
        public static string GetIPByHttp(bool checkIPFlag = false)
        {
            Log.sm_log.Info("[GetIPByHttp] --- start query ip");
            // The service URL is read from GlobalTools.g_jsonDataForSafeScan.
            WebRequest req = WebRequest.Create(GlobalTools.g_jsonDataForSafeScan.m_ipAddressBot);
            // Bounds the GetResponse call to 3 seconds. A timeout raises a WebException, which the
            // catch below turns into "".
            req.Timeout = 3000;
            try
            {
                IWebProxy objWebProxy;
                // Uses the system proxy with the current user's default credentials, so the
                // request can pass an authenticating proxy.
                objWebProxy = WebRequest.GetSystemWebProxy();
                objWebProxy.Credentials = CredentialCache.DefaultCredentials;
                req.Proxy = objWebProxy;
                req.Credentials = CredentialCache.DefaultCredentials;
                var res = (HttpWebResponse)req.GetResponse();
                Stream stream = res.GetResponseStream();

                string ret = "";

                using (StreamReader sr = new StreamReader(stream))
                {
                    // Only the first line of the response body is used.
                    ret = sr.ReadLine();
                }

                if (ret == null)
                {
                    Log.sm_log.Info("[GetIPByHttp] --- ret == null");
                    return "";
                }
                // Lowercased so the IPv6 pattern, which accepts only a–f hex digits, also matches
                // uppercase replies.
                ret = ret.ToLower();
                Log.sm_log.Debug("IpAddress:" + ret);

                Match match = Regex.Match(ret, @"(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})");//ipv4
                if (match.Success)
                {
                    Log.sm_log.Info("[GetIPByHttp] --- ipv4 done");
                    // Returns the whole line, not just the matched address.
                    return ret;
                }

                // Needs eight full colon-separated groups, so compressed forms such as "::1" do
                // not match and fall through to the branch below.
                match = Regex.Match(ret, @"([a-f0-9]{1,4}(:[a-f0-9]{1,4}){7})");
                if (match.Success)
                {
                    Log.sm_log.Info("[GetIPByHttp] --- ipv6 done");
                    return ret;
                }
                else
                {
                    Log.sm_log.Warn("Get IP with invalid format:" + ret);
                    // Text in an unrecognised format is still returned; it is only logged as a
                    // warning.
                    return ret;
                }

            }
            catch
            {
                Log.sm_log.Error("Get IP went wrong");
                return "";
            }
        }

        /// <summary>
        /// information may get null when get failed
        /// </summary>
        public static Address GetAddress(bool checkIPFlag = false)
        {
            Address ret = new Address();
            try
            {
                ret.Ip = GetIPByHttp(checkIPFlag);
            }
            catch
            {
                ret.Ip="";
            }
            
            return ret;
        }

        /// <summary>
        /// Takes the first entry of the local host's DNS address list, which may be IPv4 or IPv6.
        /// An empty list makes the indexing throw.
        /// </summary>
        public static Address GetAddressByIP()
        {
            System.Net.IPAddress[] addressList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            return new Address() { statu = AddressStatus.IP, Ip = addressList[0].ToString() };
        }


        /// <summary>
        /// TryStart waits up to 3 seconds and does not suppress the permission prompt. Coordinates
        /// are formatted with six decimals, e.g. 39.9042 becomes "39.904200". A failed start or an
        /// unknown location returns an empty Address with status Default.
        /// </summary>
        public static Address GetAddressByGPS()
        {
            if(watcher.TryStart(false, TimeSpan.FromSeconds(3)))
            {
                GeoCoordinate location = watcher.Position.Location;
                if (!location.IsUnknown)
                {
                    string Lat = location.Latitude.ToString("0.000000");//纬度
                    string Lon = location.Longitude.ToString("0.000000");//经度
                    return new Address() { statu = AddressStatus.LonLat, lon = Lon, lat = Lat };
                }
            }
            return new Address() { };
        }

        /// <summary>
        /// True only when the shared watcher reports Ready. The getter creates the watcher if no
        /// call has yet.
        /// </summary>
        private static bool CheckGPS()
        {
            if (watcher == null || watcher.Status != GeoPositionStatus.Ready)
            {
                return false;
            }
            return true;
        }
        private static bool CheckIP()
        {
            return true;
        }

        /// <summary>
        /// True only when configuration.xml loads and has exactly one Node named LastAddress. A
        /// missing file, zero or several matches, or a Node without a name attribute makes Single
        /// or Attribute throw, and the result is false.
        /// </summary>
        private static bool CheckLastTime()
        {
            string startUpPath = AppDomain.CurrentDomain.BaseDirectory;

            try
            {
                var query = XDocument.Load(startUpPath + @"\configuration.xml")
                    .Descendants("Node")
                    .Where(el => el.Attribute("name").Value == "LastAddress")
                    .Single();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The status is overwritten even when the read failed, so an unreadable file still yields
        /// an empty Address with status Default.
        /// </summary>
        public static Address GetAddressDefault()
        {
            Address ret = ReadAddressFromXML("Default");
            ret.statu = AddressStatus.Default;
            return ret;
        }
        /// <summary>
        /// As with GetAddressDefault, LastAdress is set whether or not the read found anything, so
        /// statu alone does not show success.
        /// </summary>
        public static Address GetLastAddress()
        {
            Address ret = ReadAddressFromXML("LastAddress");
            ret.statu = AddressStatus.LastAdress;
            return ret;
        }

        /// <param name="NodeName">either Default or LastAddress</param>
        public static Address ReadAddressFromXML(string NodeName)
        {
            Address ret = new Address();

            string startUpPath = AppDomain.CurrentDomain.BaseDirectory;

            try
            {
                var query = XDocument.Load(startUpPath + @"\configuration.xml")
                .Descendants("Node")
                .Where(el => el.Attribute("name").Value == NodeName)
                .Single();

                ret.Ip = query.Element("IP").Value;
                ret.country = query.Element("country").Value;
                ret.province = query.Element("province").Value;
                ret.city = query.Element("city").Value;
                ret.district = query.Element("district").Value;
            }
            catch
            { }

            return ret;
        }

        /// <summary>
        /// Always writes to the LastAddress node. SetElementValue adds a missing child and removes
        /// a child whose value is null. statu, lon and lat are not stored. It returns false if
        /// loading, the query or saving fails.
        /// </summary>
        public static bool WriteAddressToXML(Address address)
        {
            string startUpPath = AppDomain.CurrentDomain.BaseDirectory;

            try
            {
                var xdoc = XDocument.Load(startUpPath + @"\configuration.xml");
                var query = xdoc.Descendants("Node")
                    .Where(el => el.Attribute("name").Value == "LastAddress")
                    .Single();

                query.SetElementValue("IP", address.Ip);
                query.SetElementValue("country", address.country);
                query.SetElementValue("province", address.province);
                query.SetElementValue("city", address.city);
                query.SetElementValue("district", address.district);
                xdoc.Save(startUpPath + @"\configuration.xml");
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
