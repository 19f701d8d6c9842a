/*
 * Reserves a fixed 224-byte block in sequential native layout; its one long field exposes none of
 * the contents.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MdcCore
{
    [StructLayout(LayoutKind.Sequential, Size = 224)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct MdcToolInfo
    {
        private long data;
    }
}
