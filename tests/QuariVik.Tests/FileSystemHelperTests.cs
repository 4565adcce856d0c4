/*
 * Tests FileSystemHelper's invalid-character report and its existence check on a real temporary
 * file and its folder.
 */
using System.IO;
using QuariVik.Helper;
using Xunit;

namespace QuariVik.Tests
{
    public class FileSystemHelperTests
    {
        [Fact]
        public void InvalidCharsAndExistence()
        {
            string file = Path.GetTempFileName();
            Assert.Empty(FileSystemHelper.GetInvalidCharsInPath(file, true));
            // The path holds two '\0', but '\0' is reported once, and the 'x' is not reported.
            Assert.Equal(new[] { '\0' }, FileSystemHelper.GetInvalidCharsInPath(file + "\0x\0", false));

            Assert.True(FileSystemHelper.PathExists(file));
            // PathExists is true for a directory as well as a file.
            Assert.True(FileSystemHelper.PathExists(Path.GetDirectoryName(file)));
            File.Delete(file);
            Assert.False(FileSystemHelper.PathExists(file));
        }
    }
}
