/*
 * Tests for the upgrader launcher, run as a separate mono process in a fresh temp folder.
 * PrepareFolder copies the launcher and its libraries there and compiles a small entry exe that
 * writes its arguments to started.txt. RunLauncher starts the launcher, waits for it to exit, then
 * waits for started.txt. Each test sets up ota.zip as valid, absent or unreadable, then checks the
 * files the launcher leaves and that the entry still started.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Xunit;

namespace Mirorel.Tests.Launcher
{
    public class LauncherTests
    {
        /// <summary>A folder with the launcher and, as its entry, a small exe that writes down its arguments.</summary>
        internal static string PrepareFolder()
        {
            // The launcher files are copied from the test assembly's own folder, so they must be
            // present beside it.
            string bin = Path.GetDirectoryName(typeof(LauncherTests).Assembly.Location);
            // A GUID-named folder keeps each test's files apart from other runs.
            string dir = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var f in new[] { "Mirorel.TP200.UpgraderLauncher.exe", "Mirorel.TP200.UpgraderLauncher.exe.config", "DotNetZip.dll" })
                File.Copy(Path.Combine(bin, f), Path.Combine(dir, f));
            // Every System.*.dll is copied so the launcher can load them from its own folder.
            foreach (var f in Directory.GetFiles(bin, "System.*.dll"))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            // the entry the launcher starts: a small exe that writes down its arguments (whole, by a move, so no one reads it half written)
            var result = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(dir, "Mirorel.TP200.Upgrader.exe") },
                "class P { static void Main(string[] a) { string f = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, \"started.txt\");"
                + " System.IO.File.WriteAllText(f + \".tmp\", string.Join(\" \", a)); System.IO.File.Move(f + \".tmp\", f); } }");
            // A failed compile stops the test here, rather than later as a missing started.txt.
            Assert.False(result.Errors.HasErrors);
            return dir;
        }

        internal static string RunLauncher(string dir)
        {
            // The launcher runs under mono with the prepared folder as its working directory and
            // has 60 s to exit.
            var p = Process.Start(new ProcessStartInfo("mono", "Mirorel.TP200.UpgraderLauncher.exe") { WorkingDirectory = dir, UseShellExecute = false });
            Assert.True(p.WaitForExit(60000));
            string started = Path.Combine(dir, "started.txt");
            // Polls up to 100 × 200 ms = 20 s, since the entry may still be running after the
            // launcher exits; the path comes back even if the file never appears, so the caller's
            // ReadAllText then fails.
            for (int i = 0; i < 100 && !File.Exists(started); i++) System.Threading.Thread.Sleep(200);
            return started;
        }

        [Fact]
        public void AppliesPendingOtaZipThenStartsTheEntry()
        {
            string dir = PrepareFolder();
            // old.txt starts as "old"; the zip replaces it and adds a file in a new subfolder.
            File.WriteAllText(Path.Combine(dir, "old.txt"), "old");
            using (var zip = new ZipFile())
            {
                zip.AddEntry("old.txt", "new");
                zip.AddEntry("sub/added.txt", "added");
                zip.Save(Path.Combine(dir, "ota.zip"));
            }

            string started = RunLauncher(dir);

            // "fromLauncher" is the argument the launcher passes to the entry it starts.
            Assert.Equal("fromLauncher", File.ReadAllText(started));
            Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "old.txt")));
            Assert.Equal("added", File.ReadAllText(Path.Combine(dir, "sub", "added.txt")));
            // After applying, ota.zip is gone and the unzip folder is left empty. One backup zip
            // holds the old old.txt and ota.zip itself, but neither the unzip nor the backup
            // folder.
            Assert.False(File.Exists(Path.Combine(dir, "ota.zip")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(dir, "unzip")));
            string backup = Directory.GetFiles(Path.Combine(dir, "backup"), "*.zip").Single();
            using (var zip = ZipFile.Read(backup))
            {
                var old = zip.Entries.Single(e => e.FileName.EndsWith("old.txt"));
                using (var s = new StreamReader(old.OpenReader())) Assert.Equal("old", s.ReadToEnd());
                Assert.Contains(zip.Entries, e => e.FileName.EndsWith("ota.zip"));
                Assert.DoesNotContain(zip.Entries, e => e.FileName.Contains("unzip") || e.FileName.Contains("backup"));
            }
        }

        [Fact]
        public void WithoutOtaZipStartsTheEntryAndExits()
        {
            string dir = PrepareFolder();

            string started = RunLauncher(dir);
            Assert.Equal("fromLauncher", File.ReadAllText(started));
            // The backup folder still exists but stays empty when there is no update to apply.
            Assert.Empty(Directory.GetFiles(Path.Combine(dir, "backup")));
        }

        [Fact]
        public void ABrokenOtaZipIsSkippedAndTheEntryStillStarts()
        {
            string dir = PrepareFolder();
            // A file that is not a zip leaves no backup and does not stop the entry from starting.
            File.WriteAllText(Path.Combine(dir, "ota.zip"), "not a zip");

            string started = RunLauncher(dir);
            Assert.Equal("fromLauncher", File.ReadAllText(started));
            Assert.Empty(Directory.GetFiles(Path.Combine(dir, "backup")));
        }
    }
}
