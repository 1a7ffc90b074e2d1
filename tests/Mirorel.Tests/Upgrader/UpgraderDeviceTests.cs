/*
 * Runs the upgrader's main form, frmMain, end to end on an STA thread through UpgraderFixture.
 * Each test logs in, shows the form, and pumps messages until loading ends or a condition holds.
 * It then reads private controls by field name and calls private event handlers by name. The tests
 * cover finding the device folder, listing device versions beside the service's packages, choosing
 * the newest version by number, upgrading selected packages with one download that fails, and a
 * newer app that is saved as ota.zip and applied by the launcher. CloseDialogs records the text of
 * dialogs opened over the given forms and closes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mirorel.TP200.Upgrader;
using Xunit;

namespace Mirorel.Tests.Upgrader
{
    /// <summary>
    /// The device jobs through frmMain (which joins DiskManager, the providers, UpgradeManager and the
    /// Downloader) against the stand-in service and the sample device folder.
    /// </summary>
    [Collection("Upgrader")]
    public class UpgraderDeviceTests
    {
        /// <summary>
        /// Tests in the Upgrader collection share one fixture, and xUnit does not run them in
        /// parallel.
        /// </summary>
        private readonly UpgraderFixture fx;

        /// <summary>
        /// xUnit builds a new instance for each test, so ResetDevice here gives every test the
        /// sample device folder again, even after a test deleted or changed it.
        /// </summary>
        public UpgraderDeviceTests(UpgraderFixture fixture)
        {
            fx = fixture;
            fx.ResetDevice();
        }

        /// <summary>
        /// A short alias for reading a non-public field, such as a control, by its name.
        /// </summary>
        private static T F<T>(object o, string name)
        {
            return UpgraderFixture.Field<T>(o, name);
        }

        private static UpgradeData Row(frmMain main, string name)
        {
            // Finds the grid's bound UpgradeData by display name; Single throws if none or more
            // than one row matches.
            return ((UpgradeData[])F<DataGridView>(main, "dataGridView1").DataSource).Single(d => d.DisplayName == name);
        }

        [Fact]
        public void FindsTheDeviceOrAsksToPlugItIn()
        {
            UpgraderFixture.Sta(() =>
            {
                UpgraderFixture.UseCulture("en");
                UpgraderFixture.Login();
                using (var main = new frmMain())
                {
                    main.Show();
                    var grid = F<DataGridView>(main, "dataGridView1");
                    // The grid shows one row for each of the service's four packages, and the
                    // drive box picks the device folder.
                    Assert.True(UpgraderFixture.Pump(() => UpgraderFixture.Loaded(main) && grid.Rows.Count == 4));
                    var drives = F<ToolStripComboBox>(main, "cmbDrivers").ComboBox;
                    Assert.Equal(fx.Device, drives.Text);
                    main.Close();
                }

                // With the device folder gone, the form must ask for the device and, once that
                // dialog closes, leave the upgrade button disabled.
                Directory.Delete(fx.Device, true);
                var dialogs = UpgraderFixture.CloseDialogs(typeof(frmMain));
                using (var main = new frmMain())
                {
                    main.Show();
                    Assert.True(UpgraderFixture.Pump(() => dialogs.Count > 0));
                    Assert.StartsWith("frmWaitDevicePlugin", dialogs[0]);
                    // frmPluginTip is set back to null when the wait dialog closes.
                    Assert.True(UpgraderFixture.Pump(() => F<frmWaitDevicePlugin>(main, "frmPluginTip") == null));
                    Assert.False(F<ToolStripButton>(main, "toolStripButton1").Enabled);
                    main.Close();
                }
            });
        }

        [Fact]
        public void ListsTheDevicesVersionsBesideTheServicesPackages()
        {
            UpgraderFixture.Sta(() =>
            {
                UpgraderFixture.UseCulture("en");
                UpgraderFixture.Login();
                using (var main = new frmMain())
                {
                    main.Show();
                    Assert.True(UpgraderFixture.Pump(() => UpgraderFixture.Loaded(main) && F<DataGridView>(main, "dataGridView1").Rows.Count == 4));
                    var toyota = Row(main, "Toyota");        // 1.00 on the device, 1.10 on the service
                    Assert.Equal("1.00", toyota.CurrentVersion);
                    // A package newer on the service than on the device is enabled and
                    // preselected.
                    Assert.True(toyota.Enabled && toyota.Selected);
                    var honda = Row(main, "Honda");          // same version
                    Assert.Equal("1.00", honda.CurrentVersion);
                    Assert.False(honda.Enabled || honda.Selected);
                    var ford = Row(main, "Ford");            // not on the device
                    Assert.Equal("-", ford.CurrentVersion);
                    Assert.True(ford.Enabled && ford.Selected);
                    Assert.Equal("1.00", Row(main, "X300P display").CurrentVersion);   // Language/EN_V1.00.VER
                    // Four rows in all, three selected: every row except the one already at the
                    // service's version.
                    Assert.Equal("4", F<ToolStripStatusLabel>(main, "lblTotal").Text);
                    Assert.Equal("3", F<ToolStripStatusLabel>(main, "lblSelected").Text);
                    main.Close();
                }
            });
        }

        [Fact]
        public void TheNewestVersionByNumberIsReportedAndKept()
        {
            // V9.00 and V10.00 would sort the wrong way as text, so the expected 10.00 shows the
            // versions are compared as numbers.
            string toyota = Path.Combine(fx.Device, "Vehicles", "ASIA", "TOYOTA");
            foreach (var v in new[] { "V9.00", "V10.00" })
            {
                Directory.CreateDirectory(Path.Combine(toyota, v));
                File.WriteAllText(Path.Combine(toyota, v, "EN_DATA.mdb"), v);
                File.WriteAllText(Path.Combine(fx.Device, "Language", "EN_" + v + ".VER"), v);
            }
            // The serial number sets the current model, which the provider uses when it reads the
            // device.
            Context.Default.CurrentModel = Model.CreateModelFromSerialNo("X300P-123456");
            // The row with an empty Folder takes its version from the Language/EN_V*.VER files,
            // here the highest, 10.00.
            Assert.Equal("10.00", new LocalDataSourceProvider(fx.Device).GetDataSource("en").Single(d => d.Folder == "").CurrentVersion);
            // as after an upgrade: the older folders go and the newest stays
            LocalDataSourceProvider.RemoveLowerVersions(toyota, "en");
            // Only V10.00 is left, which also removes the device's original V1.00 folder.
            Assert.Equal(new[] { "V10.00" }, Directory.GetDirectories(toyota).Select(Path.GetFileName));
        }

        [Fact]
        public void UpgradesTheSelectedPackagesOntoTheDeviceAndCountsFailures()
        {
            // packages.txt lists the service's packages one per line with |-separated fields; the
            // finally block restores it so the extra line cannot reach other tests.
            string packages = Path.Combine(fx.Data, "packages.txt");
            string original = File.ReadAllText(packages);
            // a package whose zip the service does not have: its download fails
            File.AppendAllText(packages, "en|Broken|USA|BROKEN|1.00|2026-01-01|en/MISSING\n");
            try
            {
                UpgraderFixture.Sta(() =>
                {
                    UpgraderFixture.UseCulture("en");
                    UpgraderFixture.Login();
                    using (var main = new frmMain())
                    {
                        main.Show();
                        var grid = F<DataGridView>(main, "dataGridView1");
                        // Five rows now: the four packages plus the added one.
                        Assert.True(UpgraderFixture.Pump(() => UpgraderFixture.Loaded(main) && grid.Rows.Count == 5));
                        var messages = UpgraderFixture.CloseDialogs(typeof(frmMain), typeof(frmUpgradeSummary));

                        UpgraderFixture.Call(main, "unselectAllToolStripMenuItem_Click", main, EventArgs.Empty);
                        Assert.Equal("0", F<ToolStripStatusLabel>(main, "lblSelected").Text);
                        // Clicking upgrade with nothing selected only shows a prompt and starts
                        // nothing.
                        UpgraderFixture.Call(main, "toolStripButton1_Click", main, EventArgs.Empty);
                        Assert.True(UpgraderFixture.Pump(() => messages.Count == 1));
                        Assert.Contains("Please select the packages to upgrade.", messages[0]);

                        UpgraderFixture.Call(main, "selectAllToolStripMenuItem_Click", main, EventArgs.Empty);
                        // Select all picks four of the five rows; the package already at the
                        // service's version is not selectable.
                        Assert.Equal("4", F<ToolStripStatusLabel>(main, "lblSelected").Text);
                        UpgraderFixture.Call(main, "unselectAllToolStripMenuItem_Click", main, EventArgs.Empty);
                        foreach (var name in new[] { "Toyota", "Ford", "Broken" })
                        {
                            int row = Array.IndexOf((UpgradeData[])grid.DataSource, Row(main, name));
                            // A click in column 0 toggles a row's selection.
                            UpgraderFixture.Call(main, "dataGridView1_CellClick", grid, new DataGridViewCellEventArgs(0, row));
                        }
                        Assert.Equal("3", F<ToolStripStatusLabel>(main, "lblSelected").Text);

                        // the summary's counters, read while it is open
                        var counts = new List<string>();
                        // This is a Windows Forms timer, so its ticks run on this UI thread while
                        // Pump processes messages and can read the summary's labels while it is
                        // open.
                        var watch = new Timer { Interval = 50 };
                        watch.Tick += (s, e) =>
                        {
                            var summary = Application.OpenForms.OfType<frmUpgradeSummary>().FirstOrDefault();
                            // Each sample reads lblCurrentNum/lblFailed, for example 2/1.
                            if (summary != null) counts.Add(F<Label>(summary, "lblCurrentNum").Text + "/" + F<Label>(summary, "lblFailed").Text);
                        };
                        watch.Start();
                        Action<int> upgrade = n =>
                        {
                            // The click is queued with BeginInvoke so it runs inside Pump's
                            // message loop; the wait allows up to 60000 ms for the messages and
                            // for the summary to close.
                            main.BeginInvoke(new Action(() => UpgraderFixture.Call(main, "toolStripButton1_Click", main, EventArgs.Empty)));
                            Assert.True(UpgraderFixture.Pump(() => messages.Count == n && F<frmUpgradeSummary>(main, "frmSummary") == null
                                && !Application.OpenForms.OfType<frmUpgradeSummary>().Any(), 60000));
                        };
                        upgrade(2);

                        // Of the three selected packages, two finish and the download of the
                        // package with no zip fails, so the last reading is 2/1.
                        Assert.Equal("2/1", counts.Last());
                        Assert.Contains("Upgrade finished.", messages[1]);
                        Assert.Equal("2", F<ToolStripStatusLabel>(main, "lblUpgraded").Text);
                        Assert.Equal(100, Row(main, "Toyota").Progress);
                        Assert.Equal("Completed", Row(main, "Toyota").Status);
                        // After the upgrade the row shows the service's version, 1.10, as the
                        // device's current version.
                        Assert.Equal("1.10", Row(main, "Toyota").CurrentVersion);
                        Assert.Equal("Upgrade failed", Row(main, "Broken").Status);

                        // a second run in the same session: only the failed package is still selected
                        upgrade(3);
                        watch.Stop();
                        // After the first run only the failed package stays selected, so the
                        // second run retries it alone, with the last reading 0/1.
                        Assert.Equal("1", F<ToolStripStatusLabel>(main, "lblSelected").Text);
                        Assert.Equal("0/1", counts.Last());
                        // The upgrade button is enabled again after both runs.
                        Assert.True(F<ToolStripButton>(main, "toolStripButton1").Enabled);
                        main.Close();
                    }
                });
            }
            finally
            {
                File.WriteAllText(packages, original);
            }
            // unpacked onto the device without the 4-character prefixes; the older Toyota version is gone
            Assert.True(File.Exists(Path.Combine(fx.Device, "Vehicles", "ASIA", "TOYOTA", "V1.10", "EN_DATA.mdb")));
            // The device's older V1.00 folder is removed after the upgrade.
            Assert.False(Directory.Exists(Path.Combine(fx.Device, "Vehicles", "ASIA", "TOYOTA", "V1.00")));
            Assert.True(File.Exists(Path.Combine(fx.Device, "Vehicles", "USA", "FORD", "V2.00", "EN_DATA.mdb")));
            // The package also puts en.cfg in the FORD folder beside the version folder.
            Assert.True(File.Exists(Path.Combine(fx.Device, "Vehicles", "USA", "FORD", "en.cfg")));
        }

        [Fact]
        public void DownloadsANewerAppAsOtaZipThatTheLauncherApplies()
        {
            // A service app folder with a higher version makes frmMain download the app on load
            // and write ota.zip into fx.Bin.
            string app = Path.Combine(fx.Data, "app", "1.0.1.0");
            Directory.CreateDirectory(app);
            File.WriteAllText(Path.Combine(app, "whatsnew.txt"), "1.0.1.0");
            string ota = Path.Combine(fx.Bin, "ota.zip");
            try
            {
                UpgraderFixture.Sta(() =>
                {
                    UpgraderFixture.UseCulture("en");
                    UpgraderFixture.Login();
                    using (var main = new frmMain())
                    {
                        main.Show();   // checks the app version when it loads
                        Assert.True(UpgraderFixture.Pump(() => UpgraderFixture.Loaded(main) && File.Exists(ota)));
                        main.Close();
                    }
                });
            }
            finally
            {
                // Removing the app folder lets later tests see no newer app.
                Directory.Delete(Path.Combine(fx.Data, "app"), true);
            }

            // next start: the launcher, beside a stand-in upgrader that writes down how it was started
            string dir = Launcher.LauncherTests.PrepareFolder();
            // The launcher runs from a fresh folder holding the ota.zip that frmMain downloaded.
            File.Move(ota, Path.Combine(dir, "ota.zip"));
            string started = Launcher.LauncherTests.RunLauncher(dir);
            // The launcher starts the upgrader, which writes fromLauncher, after unpacking
            // whatsnew.txt from the zip and deleting ota.zip.
            Assert.Equal("fromLauncher", File.ReadAllText(started));
            Assert.Equal("1.0.1.0", File.ReadAllText(Path.Combine(dir, "whatsnew.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "ota.zip")));
            Directory.Delete(dir, true);
        }
    }
}
