/*
 * Checks the Util helpers against machine state the tests create themselves: product names in the
 * local-machine registry, a product adapter XML with an sqgdata list, and a shortcut list XML
 * beside the Util assembly. Each case writes its inputs, calls one Util method and compares the
 * result. Dispose then removes what was written, so every row starts from nothing. Parallel runs
 * are off because all cases share the same keys and files.
 */
using Microsoft.Win32;
using OobeMain.Common;
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OOBE.Tests
{
    public class ProductListTests : IDisposable
    {
        private const string ProductKey = @"HARDWARE\DESCRIPTION\System\Product";
        private const string PCManagerKey = @"SOFTWARE\Galvorio\PCManager";
        private const string AdapterDir = @"C:\Program Files\Galvorio\PCManager\config\product_adapter";
        // Mono sees the Windows path as relative: Directory.Exists takes the backslashes literally, file opens map them.
        private const string AdapterFile = "C:/Program Files/Galvorio/PCManager/config/product_adapter/ProductFeature.xml";

        public void Dispose()
        {
            // Passing false lets cleanup run when the key was never created, as in the
            // VersionXmlSupport rows.
            Registry.LocalMachine.DeleteSubKeyTree(ProductKey, false);
            // Opened writable so the value can be deleted; the null-conditional calls cover a key
            // that does not exist.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(PCManagerKey, true);
            key?.DeleteValue("ProductName", false);
            key?.Close();
            File.Delete(AdapterFile);
        }

        /// <summary>
        /// The rows show the rule VersionSupport applies to the Version value: listed prefixes are
        /// refused, another prefix is accepted, and an empty prefix before -W19 is refused too.
        /// </summary>
        [Theory]
        [InlineData("Hertz-W09", false)]
        [InlineData("KelvinC MX350-W19", false)]
        [InlineData("Newton-W19", true)]
        [InlineData("-W19", false)]
        public void VersionSupport_RefusesTheListedProducts(string version, bool supported)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductKey);
            key.SetValue("Version", version);
            key.Close();

            Assert.Equal(supported, Util.VersionSupport());
        }

        [Theory]
        [InlineData("Alpha-W19", false)]
        [InlineData("beta", false)]
        [InlineData("Delta-W19", true)]
        public void VersionXmlSupport_RefusesTheProductsOfTheSqgdataList(string productName, bool supported)
        {
            // Both spellings are created, so the existence check on the backslash path and the
            // file write on the slash path each find a folder.
            Directory.CreateDirectory(AdapterDir);
            Directory.CreateDirectory(Path.GetDirectoryName(AdapterFile));
            // The list holds Alpha, Beta and Gamma. Alpha-W19 is refused despite its suffix, and
            // beta is refused against Beta, so the match ignores case.
            File.WriteAllText(AdapterFile,
                "<features>\n  <sqgdata>\n    Alpha;Beta;Gamma;\n  </sqgdata>\n</features>\n");
            RegistryKey key = Registry.LocalMachine.CreateSubKey(PCManagerKey);
            key.SetValue("ProductName", productName);
            key.Close();

            Assert.Equal(supported, Util.VersionXmlSupport());
        }
    }

    public class ShortcutDataTests : IDisposable
    {
        private static readonly string DataFile = Path.Combine(
            Path.GetDirectoryName(typeof(Util).Assembly.Location), "config", "OOBEShortcutData.xml");

        public void Dispose()
        {
            File.Delete(DataFile);
        }

        [Fact]
        public void ReadShortcutDataFromXml_ReadsTheListBesideTheProgram()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DataFile));
            // The first entry has no Show or Arguments element and the second has no Title, so the
            // asserts show the defaults a missing element gets.
            File.WriteAllText(DataFile,
                "<?xml version=\"1.0\"?>\n" +
                "<ArrayOfShortcutData xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n" +
                "  <ShortcutData>\n" +
                "    <Index>10</Index>\n" +
                "    <ShowIndex>3</ShowIndex>\n" +
                "    <Title>IDS_TIPS_TITLE</Title>\n" +
                "    <TargetPath>C:\\ProgramData\\Guide\\index.html</TargetPath>\n" +
                "    <APPName>tips.exe</APPName>\n" +
                "  </ShortcutData>\n" +
                "  <ShortcutData>\n" +
                "    <Index>8</Index>\n" +
                "    <ShowIndex>1</ShowIndex>\n" +
                "    <RegistryFilePath>SOFTWARE\\Office</RegistryFilePath>\n" +
                "    <InstallKey>Path</InstallKey>\n" +
                "    <Arguments>/safe</Arguments>\n" +
                "    <Show>false</Show>\n" +
                "  </ShortcutData>\n" +
                "</ArrayOfShortcutData>\n");

            var list = Util.ReadShortcutDataFromXml();

            Assert.Equal(2, list.Count);
            Assert.Equal(10, list[0].Index);
            Assert.Equal(3, list[0].ShowIndex);
            Assert.Equal("IDS_TIPS_TITLE", list[0].Title);
            Assert.Equal(@"C:\ProgramData\Guide\index.html", list[0].TargetPath);
            Assert.Equal("tips.exe", list[0].APPName);
            // Show is absent from the first entry and reads as true; a missing Arguments reads as
            // an empty string rather than null.
            Assert.True(list[0].Show);
            Assert.Equal(string.Empty, list[0].Arguments);
            Assert.Equal(@"SOFTWARE\Office", list[1].RegistryFilePath);
            Assert.Equal("Path", list[1].InstallKey);
            Assert.Equal("/safe", list[1].Arguments);
            Assert.False(list[1].Show);
        }

        [Fact]
        public void ReadShortcutDataFromXml_WithoutTheFile_GivesAnEmptyList()
        {
            // The build copies the shipped list beside the program.
            File.Delete(DataFile);
            // A missing file gives an empty list instead of an exception.
            Assert.Empty(Util.ReadShortcutDataFromXml());
        }
    }
}
