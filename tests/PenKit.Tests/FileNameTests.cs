/*
 * Checks the picture file names that FileOperateType.Temporary hands out: a fourteen-digit stamp
 * plus .jpg in the temp folder, and the same stamp with -1 once that name is taken.
 */
using System.IO;
using PenKit.Utils;
using Xunit;

namespace PenKit.Tests
{
    public class FileNameTests
    {
        [Fact]
        public void TemporaryPictureIsStampedInTempFolderAndTakenNameGetsSuffix()
        {
            // Retried when the clock passes a second between the two names.
            for (int attempt = 0; attempt < 3; attempt++)
            {
                string first = FileOperateType.Temporary.GetPictureFileName();
                // Creating the first file makes its name taken, so the next call has to add the
                // suffix.
                File.WriteAllText(first, "");
                try
                {
                    string second = FileOperateType.Temporary.GetPictureFileName();
                    string stem = Path.GetFileNameWithoutExtension(first);
                    if (Path.GetFileNameWithoutExtension(second) != stem + "-1")
                    {
                        continue;
                    }
                    // A separator is appended because GetTempPath ends with one and
                    // GetDirectoryName drops it.
                    Assert.Equal(Path.GetFullPath(Path.GetTempPath()), Path.GetFullPath(Path.GetDirectoryName(first) + Path.DirectorySeparatorChar));
                    Assert.Matches(@"^\d{14}\.jpg$", Path.GetFileName(first));
                    Assert.Equal(Path.Combine(Path.GetDirectoryName(first), stem + "-1.jpg"), second);
                    return;
                }
                finally
                {
                    File.Delete(first);
                }
            }
            Assert.Fail("a taken name never gave the -1 suffix");
        }
    }
}
