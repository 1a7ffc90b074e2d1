/*
 * Drives the TP200 upgrader's forms against the service process that UpgraderFixture starts. One
 * test compiles a small probe program and runs the upgrader's Main in a child mono process,
 * reading which forms opened from its output. The other tests build frmLogin and frmMain on an STA
 * thread, set private controls and call private handlers through the fixture's reflection helpers,
 * and pump messages until the window has loaded. Settings.Default and Context.Default are
 * process-wide, so the tests set the culture first and reset the settings where they change them.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Mirorel.Enterprise.Localization;
using Mirorel.RPC;
using Mirorel.TP200.Upgrader;
using Mirorel.TP200.Upgrader.Properties;
using Xunit;

namespace Mirorel.Tests.Upgrader
{
    /// <summary>
    /// The upgrader starts, signs in, switches language and logs out (forms under Xvfb, stand-in service).
    /// </summary>
    [Collection("Upgrader")]
    public class UpgraderAppTests
    {
        /// <summary>
        /// Shared by every test in the "Upgrader" collection, so the service process and data copy
        /// live for the whole collection.
        /// </summary>
        private readonly UpgraderFixture fx;

        public UpgraderAppTests(UpgraderFixture fixture)
        {
            fx = fixture;
        }

        // A small program that runs the upgrader's Main in its own process (Main kills other copies of its process
        // name, so never in the test runner). It prints each kind of form once as it opens and closes it; with "crash"
        // it makes the login throw once (an unhandled exception on the UI thread) (an unhandled exception on the UI thread).
        private const string Probe = @"
using System; using System.Collections.Generic; using System.Linq; using System.Reflection; using System.Windows.Forms;
class Probe {
    [STAThread] static void Main(string[] a) {
        var main = Assembly.LoadFrom(a[0]).EntryPoint;
        bool crash = a.Contains(""crash"");
        var seen = new HashSet<string>();
        var t = new Timer { Interval = 200 };
        t.Tick += (s, e) => {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) {
                string name = f.GetType().Name;
                if (seen.Add(name)) Console.WriteLine(""FORM "" + name);
                if (crash && name == ""frmLogin"") { if (seen.Add(""crashed"")) { f.Paint += (x, y) => { if (seen.Add(""thrown"")) throw new InvalidOperationException(""probe""); }; f.Invalidate(); } continue; }
                f.Close();
            }
        };
        t.Start();
        main.Invoke(null, new object[] { a.Skip(1).Where(x => x != ""crash"").ToArray() });
        Console.WriteLine(""EXIT"");
    }
}";

        /// <summary>
        /// Runs the compiled probe with the upgrader's path and the given arguments, and returns
        /// its output with line ends as "\n".
        /// </summary>
        private string RunProbe(string dir, string args)
        {
            var p = Process.Start(new ProcessStartInfo("mono", "probe.exe \"" + Path.Combine(fx.Bin, "Mirorel.TP200.Upgrader.exe") + "\" " + args)
            { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true });
            // Read asynchronously before waiting, so a full output pipe cannot stall the child
            // while this thread waits for it to exit.
            var output = p.StandardOutput.ReadToEndAsync();
            // After 60 seconds the child is killed; the text read so far is still returned.
            if (!p.WaitForExit(60000)) p.Kill();
            // Trimming and dropping "\r" lets the expected strings use "\n" alone.
            return output.Result.Trim().Replace("\r", "");
        }

        [Fact]
        public void StartsOnlyFromTheLauncherAndShowsCrashesBeforeExiting()
        {
            // beside the upgrader: the probe's config (the upgrader's) redirects System.Resources.Extensions there
            string dir = fx.Bin;
            // The probe is compiled into the upgrader's folder under the name probe.exe, which
            // RunProbe starts from there.
            var result = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Windows.Forms.dll" }) { GenerateExecutable = true, OutputAssembly = Path.Combine(dir, "probe.exe") }, Probe);
            // A failed compile would leave no probe to run, so it stops here.
            Assert.False(result.Errors.HasErrors);
            File.Copy(Path.Combine(fx.Bin, "Mirorel.TP200.Upgrader.exe.config"), Path.Combine(dir, "probe.exe.config"), true);

            // Without "fromLauncher" the probe prints no form line, so Main returned without
            // opening a form.
            Assert.Equal("EXIT", RunProbe(dir, ""));
            // With "fromLauncher" the login form opens; the probe closes it and Main returns.
            Assert.Equal("FORM frmLogin\nEXIT", RunProbe(dir, "fromLauncher"));
            // With "crash" the probe keeps the login open and its Paint throws once; the exception
            // form it then sees shows the crash was reported before exit.
            Assert.Equal("FORM frmLogin\nFORM frmExceptionCollect\nEXIT", RunProbe(dir, "fromLauncher crash"));
        }

        [Fact]
        public void LoginOpensTheMainWindowRefusesAWrongPasswordAndRemembersTheAccount()
        {
            UpgraderFixture.Sta(() =>
            {
                UpgraderFixture.UseCulture("en");
                using (var login = new frmLogin())
                {
                    login.Show();
                    // Keeps frmLogin itself open and records the text of each modal dialog it
                    // cancels.
                    var dialogs = UpgraderFixture.CloseDialogs(typeof(frmLogin));
                    UpgraderFixture.Field<TextBox>(login, "txtAccount").Text = "demo";
                    UpgraderFixture.Field<TextBox>(login, "txtPassword").Text = "wrong";
                    // Called through reflection with a null sender, as a click would run it.
                    UpgraderFixture.Call(login, "btnLogin_Click", null, EventArgs.Empty);
                    Assert.Contains(dialogs, d => d.Contains("Wrong account or password"));
                    // A refused login leaves DialogResult at None and the form still open.
                    Assert.Equal(DialogResult.None, login.DialogResult);
                    Assert.True(login.Visible);
                }

                // remember: true is what makes the next login form show the saved account.
                UpgraderFixture.Login(remember: true);
                // The model name comes from the service's answer for this account.
                Assert.Equal("X300P", Context.Default.CurrentModel.Name);
                Assert.False(string.IsNullOrEmpty(Context.Default.AccessToken));

                // next start: the settings are read again from the user's config file
                Settings.Default.Reload();
                using (var again = new frmLogin())
                {
                    Assert.Equal("demo", UpgraderFixture.Field<TextBox>(again, "txtAccount").Text);
                    Assert.True(UpgraderFixture.Field<CheckBox>(again, "ckbRemember").Checked);
                }

                using (var main = new frmMain())
                {
                    main.Show();
                    // Waits for the refresh to end, so the worker thread is done before the texts
                    // are read and the window is closed.
                    Assert.True(UpgraderFixture.Pump(() => UpgraderFixture.Loaded(main) && UpgraderFixture.Field<ToolStripStatusLabel>(main, "lblTotal").Text == "4"));
                    Assert.Equal("TP200 Upgrade Tool:X300P", main.Text);
                    // Shows the version read by the window once loaded.
                    Assert.Equal("V1.0.0.0", UpgraderFixture.Field<ToolStripStatusLabel>(main, "toolStripStatusLabel1").Text);
                    main.Close();
                }
            });
        }

        [Fact]
        public void LanguageSwitchReappliesTextsAndIsKeptForTheNextStart()
        {
            UpgraderFixture.Sta(() =>
            {
                UpgraderFixture.UseCulture("en");
                UpgraderFixture.Login();
                using (var main = new frmMain())
                {
                    main.Show();
                    var grid = UpgraderFixture.Field<DataGridView>(main, "dataGridView1");
                    Assert.True(UpgraderFixture.Pump(() => UpgraderFixture.Loaded(main) && grid.Rows.Count == 4));

                    // Setting the combo's value is what triggers the language switch.
                    UpgraderFixture.Field<ToolStripComboBox>(main, "cbxLanguages").ComboBox.SelectedValue = "zh-CN";
                    // The switch reloads the grid, so the test waits until row data shows the new
                    // language.
                    Assert.True(UpgraderFixture.Pump(() => UpgraderFixture.Loaded(main) && grid.Rows.Count == 4 && (string)grid.Rows[0].Cells[1].Value == "丰田"));
                    Assert.Equal("TP200 升级工具:X300P", main.Text);
                    Assert.Equal("升级", UpgraderFixture.Field<ToolStripButton>(main, "toolStripButton1").Text);
                    Assert.Equal("状态", grid.Columns[6].HeaderText);
                    string text = null;
                    // The shared localizer must also answer in the new language after the switch.
                    Localizer.Localize((ILocalizationManager m) => { text = m.Text("Downloading"); });
                    Assert.Equal("正在下载...", text);
                    // The switch itself clears the flag, so nothing is left to apply on the next
                    // start.
                    Assert.False(Context.Default.IsNeedChangeCulture);

                    Settings.Default.Reload();
                    // Reloading from the user's config file proves the culture was saved, not only
                    // held in memory.
                    Assert.Equal("zh-CN", Settings.Default.Culture);
                    main.Close();
                }
                // Settings.Default is process-wide; resetting it keeps the saved culture out of
                // the later tests.
                Settings.Default.Reset();
            });
        }

        [Fact]
        public void ClosingTheMainWindowLogsOut()
        {
            UpgraderFixture.Sta(() =>
            {
                UpgraderFixture.UseCulture("en");
                UpgraderFixture.Login();
                // Kept to check, after the window closes, that the server no longer accepts it.
                string token = Context.Default.AccessToken;
                using (var main = new frmMain())
                {
                    main.Show();
                    Assert.True(UpgraderFixture.Pump(() => UpgraderFixture.Loaded(main) && UpgraderFixture.Field<ToolStripStatusLabel>(main, "lblTotal").Text == "4"));
                    main.Close();
                }
                // Called with the old token after closing; the service answers with code 406 for
                // it.
                var ex = Assert.Throws<RemoteException>(() => RemoteServiceHelper.CallRemoteService<object>(
                    new NameValueCollection { { "token", token }, { "lang", "en" } }, "PCGetMaster", o => o));
                Assert.Equal(406, ex.Code);
            });
        }
    }
}
