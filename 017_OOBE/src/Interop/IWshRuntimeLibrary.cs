// Interop declarations of the Windows Script Host object model (wshom.ocx) that Util calls, in place of a COM reference.
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// CoClass lets callers write "new WshShell()", which creates WshShellClass by its class id and
    /// returns it as this dispatch interface.
    /// </summary>
    [ComImport]
    [Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [CoClass(typeof(WshShellClass))]
    public interface WshShell
    {
        /// <summary>
        /// Returns the shortcut as an IDispatch object, described by IWshShortcut below. Nothing is
        /// written to disk until Save is called.
        /// </summary>
        [DispId(1002)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([MarshalAs(UnmanagedType.BStr)] string PathLink);
    }

    [ComImport]
    [Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
    public class WshShellClass
    {
    }

    /// <summary>
    /// Calls go through IDispatch by the DispIds given, so each id must match the scripting
    /// object's own numbering. The C# names do not matter.
    /// </summary>
    [ComImport]
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        [DispId(1000)]
        string Arguments { get; set; }

        [DispId(1001)]
        string Description { get; set; }

        [DispId(1003)]
        string IconLocation { get; set; }

        [DispId(1005)]
        string TargetPath { get; set; }

        [DispId(1006)]
        int WindowStyle { get; set; }

        [DispId(1007)]
        string WorkingDirectory { get; set; }

        /// <summary>
        /// Writes the shortcut file to the path given to CreateShortcut.
        /// </summary>
        [DispId(2001)]
        void Save();
    }
}
