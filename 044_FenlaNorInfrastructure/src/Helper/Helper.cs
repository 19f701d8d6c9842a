using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace FenlaNor.Infrastructure.Helper
{
    public static class Helper
    {
        /// <summary>
        /// Two-letter region code of the system, e.g. "CN".
        /// </summary>
        public static string SysRegion => RegionInfo.CurrentRegion.TwoLetterISORegionName;

        /// <summary>
        /// UI language tag, e.g. "zh-CN".
        /// </summary>
        public static string Language => CultureInfo.CurrentUICulture.Name;

        /// <summary>
        /// A stable id for this machine and user, sent as xid to the dispatch service.
        /// </summary>
        public static string GetDefaultXid()
        {
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "\\" + Environment.UserName));
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        public static double GetDistance(Point start, Point end)
        {
            return (end - start).Length;
        }
    }
}
