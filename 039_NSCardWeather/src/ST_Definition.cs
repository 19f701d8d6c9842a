/*
 * Defines location records with sequential Unicode layout so they can be marshalled to native code
 * as flat structs. Each string is stored inline as a fixed-size character buffer: 32 characters,
 * or 512 for the detail address. ST_Location nests the coordinate and address records around an IP
 * field.
 */
using System.Runtime.InteropServices;

namespace NS_CardWeather
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ST_LonLat
    {
        /// <summary>
        /// With ByValTStr, at most 31 characters fit, because the marshaler truncates longer
        /// strings to leave room for the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szlocationSystem;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szLat;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szLon;
    };

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ST_HeadAddress
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szCountry;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szProvince;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szCity;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szDistrict;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string szDetailAddress;

    };
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ST_Location
    {
        public ST_LonLat stLonlat;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szIp;
        public ST_HeadAddress stAddress;

    };
}
