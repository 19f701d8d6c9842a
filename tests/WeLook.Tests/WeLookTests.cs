/*
 * Tests WeLook's CommonTools and LanguageTools: the custom-background size limit and image check,
 * the screenshot save path and free-space helpers, the built-in control-bar images, and locale
 * mapping. Each test builds fresh directories under the temp path with TempDir. The save-path
 * tests steer CommonTools through the HOME and WELOOK_SAVE_PATH variables, and that process-wide
 * state is why parallel runs are turned off for the assembly.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using WeLook.Common;
using Xunit;

// The save path is read from the environment of the native stand-in, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeLook.Tests
{
    public class WeLookTests
    {
        private const long MB = 1024 * 1024;

        /// <summary>
        /// The GUID in the name gives each call its own directory. These directories are not
        /// removed afterwards.
        /// </summary>
        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "welook-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Exactly 5 MB is accepted and one byte more is rejected. A size of -1 means no file is
        /// created at all, which must also be rejected.
        /// </summary>
        [Theory]
        [InlineData(5 * MB, true)]
        [InlineData(5 * MB + 1, false)]
        [InlineData(-1, false)]
        public void CustomBackgroundIsLimitedToFiveMegabytes(long size, bool accepted)
        {
            string path = Path.Combine(TempDir(), "background.jpg");
            if (size >= 0)
            {
                using (FileStream file = File.Create(path))
                {
                    // SetLength gives the file its size without writing any data, so only the
                    // length is being tested.
                    file.SetLength(size);
                }
            }

            Assert.Equal(accepted, CommonTools.ImageSize(path));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CustomBackgroundMustDecodeAsAnImage(bool isImage)
        {
            string path = Path.Combine(TempDir(), "background.png");
            if (isImage)
            {
                // A 4×4 bitmap saved as PNG is the smallest real image the check must decode.
                using (Bitmap bitmap = new Bitmap(4, 4))
                {
                    bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            else
            {
                File.WriteAllText(path, "not an image");
            }

            Assert.Equal(isImage, CommonTools.IsRealImage(path));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SavePathFallsBackToTheDefaultAndIsCreated(bool setToUnreadableFolder)
        {
            string home = TempDir();
            // Lies in a fresh directory but is never created. The test checks the fallback does
            // not create it either.
            string unreadable = Path.Combine(TempDir(), "missing");
            Environment.SetEnvironmentVariable("HOME", home);
            // An empty value and a folder that does not exist must both fall back to HOME/Videos,
            // which is created if absent.
            Environment.SetEnvironmentVariable("WELOOK_SAVE_PATH", setToUnreadableFolder ? unreadable : "");
            string savePath = "";

            CommonTools.GetScreenshotSavePath(ref savePath);

            Assert.Equal(Path.Combine(home, "Videos"), savePath);
            Assert.True(Directory.Exists(savePath));
            Assert.False(Directory.Exists(unreadable));
        }

        [Fact]
        public void FreeSpaceIsCountedInMegabytesOnTheSavePathDrive()
        {
            Environment.SetEnvironmentVariable("WELOOK_SAVE_PATH", TempDir());
            // The save path is under the temp directory, so its drive's free space is the
            // reference. The ±1 MB range absorbs changes between the two reads.
            long expected = new DriveInfo(Path.GetPathRoot(Path.GetTempPath())).TotalFreeSpace / MB;

            Assert.InRange(CommonTools.GetHardDiskSpace(), expected - 1, expected + 1);
            // A drive name that cannot be read yields 0 rather than an exception.
            Assert.Equal(0, CommonTools.GetHardDiskSpace("no such drive"));
        }

        /// <summary>
        /// The recording bar and the result pop-up load these by pack URI when shown or clicked.
        /// </summary>
        [Theory]
        [InlineData("ic_public_pause@1.5x.png")]
        [InlineData("ic_public_play@1.5x.png")]
        [InlineData("ic_public_camera@1.5x.png")]
        [InlineData("ic_public_camera_unvisible@1.5x.png")]
        public void ControlBarImagesAreBuiltIn(string image)
        {
            // "WeLook.g.resources" holds the compiled WPF resources, whose keys are the lower-case
            // paths checked below.
            using (Stream stream = typeof(CommonTools).Assembly.GetManifestResourceStream("WeLook.g.resources"))
            using (ResourceReader reader = new ResourceReader(stream))
            {
                Assert.Contains("resources/image/" + image, reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key));
            }
        }

        /// <summary>
        /// Regional variants map to a bundled language: es-CO to es_MX, ar-EG to ar_SA, ru-KZ to
        /// ru_RU, and "en" or empty to en_US. "de-AT" is still formatted to "de_AT" but is reported
        /// as unsupported.
        /// </summary>
        [Theory]
        [InlineData("zh-CN", "zh_CN", true)]
        [InlineData("es-CO", "es_MX", true)]
        [InlineData("ar-EG", "ar_SA", true)]
        [InlineData("ru-KZ", "ru_RU", true)]
        [InlineData("en", "en_US", true)]
        [InlineData("", "en_US", true)]
        [InlineData("de-AT", "de_AT", false)]
        public void LocaleMapsToABundledLanguage(string locale, string language, bool supported)
        {
            Assert.Equal(language, LanguageTools.FormatLanguage(locale));
            Assert.Equal(supported, LanguageTools.IsSupportLanguage(language));
        }
    }
}
