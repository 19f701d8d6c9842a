/*
 * Registers a desktop shell command pointing at an LCDAssistant.exe beside the LCD API library.
 * Both the control-center check and CallLCD.Call must then refuse, because that library isn't
 * signed; CallLCD.Call returns false without the delegate's true. The registry key is removed
 * afterwards even if an assertion fails.
 */
using System.IO;
using EyeProtect.LCDInterface;
using Microsoft.Win32;
using Xunit;

namespace FeatureModules.Tests
{
    public class EyeProtectTests
    {
        [Fact]
        public void UnsignedLcdLibraryIsRefused()
        {
            string library = typeof(LCDOpenAPI.EyeProtection).Assembly.Location;
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"DesktopBackground\Shell\HwLcdEnhancement\command"))
            {
                key.SetValue(string.Empty, Path.Combine(Path.GetDirectoryName(library), "LCDAssistant.exe"));
            }
            try
            {
                Assert.True(File.Exists(library));
                Assert.False(CallLCDEyeProtection.IsSupportControlCenter());
                Assert.False(CallLCD.Call(() => true));
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree(@"DesktopBackground\Shell\HwLcdEnhancement", false);
            }
        }
    }
}
