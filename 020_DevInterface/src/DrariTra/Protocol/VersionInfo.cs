/*
 * Exposes two four-element version number arrays as public static fields.
 */
namespace DrariTra.Protocol
{
    public class VersionInfo
    {
        public static int[] ProfileVersion = new int[] { 1, 0, 3, 0 };
        public static int[] ReportVersion = new int[] { 0, 0, 1, 0 };
    }
}
