/*
 * Declares the shell's COM activation manager for managed callers. The enum gives the activation
 * flags, the interface the vtable method, and the class the COM object itself. Creating the class
 * instantiates the object by its class id, and ActivateApplication launches an app by its app user
 * model id, returning the new process id.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Plugin.Program.Programs
{
    /// <summary>
    /// The shell's IApplicationActivationManager, which starts a store app by its app user model id.
    /// </summary>
    public class ApplicationActivationHelper
    {
        /// <summary>
        /// Bit flags that can be combined with |. For example, NoErrorUI | NoSplashScreen is 0x6.
        /// </summary>
        public enum ActivateOptions
        {
            None = 0x00000000,
            DesignMode = 0x00000001,
            NoErrorUI = 0x00000002,
            NoSplashScreen = 0x00000004,
        }

        [ComImport]
        [Guid("2e941141-7f97-4756-ba1d-9decde894a3d")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IApplicationActivationManager
        {
            /// <summary>
            /// arguments may be empty. processId receives the id of the launched process.
            /// </summary>
            void ActivateApplication([In, MarshalAs(UnmanagedType.LPWStr)] string appUserModelId, [In, MarshalAs(UnmanagedType.LPWStr)] string arguments, [In] ActivateOptions options, [Out] out uint processId);
        }

        [ComImport]
        [Guid("45BA127D-10A8-46EA-8AB7-56EA9078943C")]
        public class ApplicationActivationManager : IApplicationActivationManager
        {
            /// <summary>
            /// InternalCall with a Runtime code type lets the CLR route the call through the COM
            /// interface instead of a managed body.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public extern void ActivateApplication([In, MarshalAs(UnmanagedType.LPWStr)] string appUserModelId, [In, MarshalAs(UnmanagedType.LPWStr)] string arguments, [In] ActivateOptions options, [Out] out uint processId);
        }
    }
}
