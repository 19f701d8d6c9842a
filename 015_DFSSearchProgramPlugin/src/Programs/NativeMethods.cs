using System.Runtime.InteropServices;
using System.Text;

namespace DFSSearchProgramPlugin.Programs
{
    internal static class NativeMethods
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int SHLoadIndirectString(string pszSource, StringBuilder pszOutBuf, int cchOutBuf, System.IntPtr ppvReserved);

        /// <summary>
        /// Resolves an indirect string such as "@shell32.dll,-4161" or "@{package?ms-resource://…}";
        /// null when it cannot be resolved.
        /// </summary>
        public static string LoadIndirectString(string source)
        {
            var buffer = new StringBuilder(1024);
            return SHLoadIndirectString(source, buffer, buffer.Capacity, System.IntPtr.Zero) == 0 ? buffer.ToString() : null;
        }
    }
}
