// Interop declarations of the Shell automation objects (shell32) that Util calls, in place of a COM reference;
// members are bound by name through IDispatch.
using System.Runtime.InteropServices;

namespace Shell32
{
    /// <summary>
    /// Bound late through IDispatch; the CoClass attribute lets code write new Shell() to get a
    /// ShellClass instance typed as Shell.
    /// </summary>
    [ComImport]
    [Guid("D8F015C0-C278-11CE-A49E-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [CoClass(typeof(ShellClass))]
    public interface Shell
    {
        /// <summary>
        /// Starts the chain Folder.Items, FolderItems.Item and FolderItem.GetLink, which leads from
        /// a folder to one item's link object.
        /// </summary>
        Folder NameSpace(object vDir);
    }

    [ComImport]
    [Guid("13709620-C279-11CE-A49E-444553540000")]
    public class ShellClass
    {
    }

    [ComImport]
    [Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Folder
    {
        FolderItems Items();
    }

    [ComImport]
    [Guid("744129E0-CBE5-11CE-8350-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface FolderItems
    {
        FolderItem Item(object index);
    }

    [ComImport]
    [Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface FolderItem
    {
        /// <summary>
        /// Marshalled as IDispatch so the result can be cast to ShellLinkObject and its members
        /// called by name.
        /// </summary>
        object GetLink { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }

    [ComImport]
    [Guid("317EE249-F12E-11D2-B1E4-00C04F8EEB3E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IShellLinkDual2
    {
        string Path { get; set; }

        string Arguments { get; set; }

        string WorkingDirectory { get; set; }

        void SetIconLocation(string bs, int iIcon);

        /// <summary>
        /// Writes the changed path, arguments, working directory and icon back to the link file.
        /// </summary>
        void Save(object vWhere);
    }

    /// <summary>
    /// Carries IShellLinkDual2's GUID, so a cast to either interface asks the object for the same
    /// one.
    /// </summary>
    [ComImport]
    [Guid("317EE249-F12E-11D2-B1E4-00C04F8EEB3E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ShellLinkObject : IShellLinkDual2
    {
    }
}
