/*
 * Checks how LanguageManager reads the current culture, falls back to neutral text for a missing
 * table or key, and picks out right-to-left languages.
 */
using System.Globalization;
using System.Threading;
using PenUtils;
using Xunit;

namespace PenKit.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void LanguageWithoutTableFallsBackToNeutralText()
        {
            // The UI culture is per thread, so it is restored in finally and later tests on this
            // thread keep their own language.
            CultureInfo old = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
            try
            {
                Assert.Equal("fr-FR", LanguageManager.GetCurrentLanguage());
                // fr-FR has no table of its own, so the text comes from the neutral table.
                Assert.Equal("Saved to Pictures.", LanguageManager.GetString("Saved_gallery"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = old;
            }
        }

        [Fact]
        public void UnknownKeyGivesTheKey()
        {
            // An unknown key comes back unchanged rather than empty or null.
            Assert.Equal("No_such_text", LanguageManager.GetString("No_such_text"));
        }

        [Theory]
        [InlineData("ar-SA", true)]
        [InlineData("ur-PK", true)]
        [InlineData("en-US", false)]
        public void RightToLeftLanguages(string language, bool expected)
        {
            Assert.Equal(expected, LanguageManager.IsArLanguage(language));
        }
    }
}
