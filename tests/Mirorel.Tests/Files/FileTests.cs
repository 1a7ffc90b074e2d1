/*
 * Tests TemporaryFile and IniFileManager from the assembly referenced under the alias mirorelfile.
 * Each test works in its own new folder under the temp path, so tests never see one another's
 * files.
 */
extern alias mirorelfile;
using System;
using System.IO;
using System.Text;
using mirorelfile::Mirorel.File;
using Xunit;

namespace Mirorel.Tests.Files
{
    public class FileTests
    {
        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mirorel-file-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ANewDownloadOverALongerOldTemporaryFileRestoresOnlyItsOwnBytes()
        {
            string dir = NewFolder();
            // A 500-byte file already sits at the temporary path before a new download of 5 bytes
            // is created there.
            string temp = Path.Combine(dir, "a.txt" + TemporaryFile.FILE_EXTENSION);
            System.IO.File.WriteAllBytes(temp, new byte[500]);
            using (var file = TemporaryFile.CreateNew(temp, "http://host/a.txt", 5))
                file.WriteBlock(Encoding.ASCII.GetBytes("hello"), 0, 5);
            TemporaryFile.RestoreCompletedTemporaryFile(temp);
            // The restored file, named without the temporary extension, holds exactly "hello",
            // with none of the old file's remaining bytes after it.
            Assert.Equal("hello", System.IO.File.ReadAllText(Path.Combine(dir, "a.txt")));
        }

        [Fact]
        public void AnIniValueKeepsItsEqualsSignsThroughAStore()
        {
            string path = Path.Combine(NewFolder(), "a.ini");
            System.IO.File.WriteAllText(path, "[main]\nurl = http://host/?a=1&b=2\n");
            // Loading and storing without a change must leave the value with both of its '='
            // signs.
            IniFileManager.FromIniFile(path).Store();
            Assert.Equal("http://host/?a=1&b=2", IniFileManager.FromIniFile(path).GetValue("url"));
        }

        [Fact]
        public void AKeyInTwoSectionsTakesItsLastValue()
        {
            string path = Path.Combine(NewFolder(), "a.ini");
            System.IO.File.WriteAllText(path, "[a]\nk=1\n[b]\nk=2\n");
            // GetValue without a section sees the key in both sections, and the later one wins.
            Assert.Equal("2", IniFileManager.FromIniFile(path).GetValue("k"));
        }
    }
}
