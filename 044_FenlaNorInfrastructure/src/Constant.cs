using System.Diagnostics;
using System.IO;

namespace FenlaNor.Infrastructure
{
    public static class Constant
    {
        public const string HttpStr = "http";

        public static readonly string ExecutablePath = Process.GetCurrentProcess().MainModule.FileName;

        /// <summary>
        /// The folder the plug-in assemblies are installed in, beside this assembly.
        /// </summary>
        public static readonly string PreinstalledDirectory = Path.GetDirectoryName(typeof(Constant).Assembly.Location);
    }
}
