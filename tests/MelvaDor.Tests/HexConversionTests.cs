/*
 * Checks the Tool and ArrayTool hex helpers against worked cases. These cover formatting an
 * integer as comma-separated byte text in either byte order and parsing it back, parsing
 * odd-length text, reading an int array as one value, turning spaced or odd-length hex text into
 * bytes, and building relative paths.
 */
using System.Linq;
using MyTool;
using ThirdPartyTools;
using Xunit;

namespace MelvaDor.Tests
{
    public class HexConversionTests
    {
        [Theory]
        [InlineData(0x1234, 2, HEX_TYPE.LITTLE_ENDIAN, "0x34,0x12")]
        [InlineData(0x1234, 2, HEX_TYPE.BIG_ENDIAN, "0x12,0x34")]
        [InlineData(0x123456, 3, HEX_TYPE.LITTLE_ENDIAN, "0x56,0x34,0x12")]
        public void HexText_RoundTrips(int value, int bytes, HEX_TYPE order, string text)
        {
            // Each case runs both directions, so formatting and parsing must agree: 0x1234
            // little-endian formats to "0x34,0x12", and parsing that text gives 0x1234 again.
            Assert.Equal(text, Tool.IntToHexStr(value, bytes, order));
            Assert.Equal(value, Tool.HexToInt(text, order));
        }

        [Theory]
        [InlineData("0x5", 0x05)]
        [InlineData("0xAB,0xC", 0x0CAB)]
        public void LittleEndianHexWithAnOddDigitCount_KeepsEveryDigit(string text, int value)
        {
            Assert.Equal(value, Tool.HexToInt(text, HEX_TYPE.LITTLE_ENDIAN));
        }

        [Fact]
        public void ArrayToInt_LeavesTheArrayAsItWas()
        {
            int[] bytes = { 0x12, 0x34 };

            Assert.Equal(0x1234, ArrayTool.ArrayToInt(bytes));
            Assert.Equal(0x1234, ArrayTool.ArrayToInt(bytes));
        }

        [Theory]
        [InlineData("03 A3 01")]
        [InlineData("03A31")]
        public void HexTextWithSpacesOrAnOddLength_IsReadIntoBytes(string text)
        {
            // "03A31" must match "03 A3 01", so spaces are skipped and a trailing lone digit reads
            // as 0x01; the fourth byte is zero.
            Assert.Equal(new byte[] { 0x03, 0xA3, 0x01, 0x00 }, ArrayTool.StringToByteArray(text).Take(4));
        }

        [Theory]
        [InlineData(@"C:\a\b\", @"C:\a", @"..\")]
        [InlineData(@"C:\a\b", @"C:\a\b", "")]
        public void RelativePathToTheBaseOrAParent_AddsNoFolder(string basePath, string target, string relative)
        {
            Assert.Equal(relative, Tool.GetAbsoluteToRelativePath(basePath, target));
        }
    }
}
