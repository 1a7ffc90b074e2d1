using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Mirorel.TP200.Upgrader;
using Mirorel.TP200.Upgrader.Properties;
using Xunit;

namespace Mirorel.Tests.Upgrader
{
    /// <summary>
    /// Runs the upgrader's own stand-in service (stubs/ServiceStub) on 127.0.0.1:18095 over a temp copy of
    /// stubs/ServiceStub/upgrader-data, and puts a copy of the sample device stubs/TP200Device at
    /// &lt;test output&gt;/TP200Device (the DeviceFolder of the test App.config).
    /// </summary>
    public class UpgraderFixture : IDisposable
    {
        public const int Port = 18095;
        public readonly string Bin = Path.GetDirectoryName(new Uri(typeof(UpgraderFixture).Assembly.CodeBase).LocalPath);
        public readonly string Data = Path.Combine(Path.GetTempPath(), "upgrader-data-" + Guid.NewGuid().ToString("N"));
        public string Device { get { return Path.Combine(Bin, "TP200Device"); } }
        private readonly Process stub;

        public UpgraderFixture()
        {
            Copy(Path.Combine(Repo, "stubs", "ServiceStub", "upgrader-data"), Data);
            ResetDevice();
            Settings.Default.Reset();
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "Mirorel.ServiceStub.exe") + "\" " + Port) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.EnvironmentVariables["UPGRADER_DATA"] = Data;
            stub = Process.Start(psi);
            for (int i = 0; i < 100 && !Listening(); i++) Thread.Sleep(100);
        }

        /// <summary>The repository root (found from this source file's path, as the compiler saw it).</summary>
        public static string Repo { get { return RepoOf(); } }

        private static string RepoOf([CallerFilePath] string source = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "..", ".."));
        }

        public void ResetDevice()
        {
            if (Directory.Exists(Device)) Directory.Delete(Device, true);
            Copy(Path.Combine(Repo, "stubs", "TP200Device"), Device);
        }

        public static void Copy(string from, string to)
        {
            foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, f.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(f, target, true);
            }
        }

        private static bool Listening()
        {
            try { using (var c = new TcpClient()) { c.Connect("127.0.0.1", Port); return true; } }
            catch (SocketException) { return false; }
        }

        public void Dispose()
        {
            if (!stub.HasExited) stub.Kill();
            Settings.Default.Reset();
            Directory.Delete(Data, true);
        }

        // ---- UI helpers ----

        /// <summary>Runs the action on a new STA thread (WinForms) and rethrows what it threw.</summary>
        public static void Sta(Action action)
        {
            Exception error = null;
            var t = new Thread(() => { try { action(); } catch (Exception ex) { error = ex; } });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            Assert.True(t.Join(180000), "UI thread timed out");
            if (error != null) throw new Exception("on the UI thread: " + error.Message, error);
        }

        /// <summary>Pumps messages until the condition holds (or the time is up).</summary>
        public static bool Pump(Func<bool> condition, int ms = 30000)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > ms) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Application.DoEvents();
            return true;
        }

        /// <summary>
        /// Closes (with DialogResult.Cancel) every modal dialog that opens on this thread whose type is not one of
        /// <paramref name="keep"/>, and records "TypeName: message" for each.
        /// </summary>
        public static List<string> CloseDialogs(params Type[] keep)
        {
            var seen = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (keep.Contains(f.GetType()) || !f.Modal) continue;
                    var text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    seen.Add(f.GetType().Name + ": " + (text != null ? text.GetValue(f) : f.Text));
                    f.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
            return seen;
        }

        /// <summary>
        /// True once the main window's last package refresh has ended (its wait box is closed), so that no worker
        /// thread still calls into the window when a test closes it.
        /// </summary>
        public static bool Loaded(frmMain main)
        {
            var wait = Field<frmWait>(main, "waitbox");
            return wait != null && wait.IsDisposed;
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        public static void Call(object o, string name, params object[] args)
        {
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        /// <summary>Signs in through the login form as the stand-in's user demo (serial X300P-123456).</summary>
        public static void Login(string password = "demo123", bool remember = false)
        {
            using (var login = new frmLogin())
            {
                Field<TextBox>(login, "txtAccount").Text = "demo";
                Field<TextBox>(login, "txtPassword").Text = password;
                Field<CheckBox>(login, "ckbRemember").Checked = remember;
                Call(login, "btnLogin_Click", null, EventArgs.Empty);
                Assert.Equal(DialogResult.OK, login.DialogResult);
            }
        }

        /// <summary>Sets the upgrader's culture and the thread's UI culture (as the login does at start).</summary>
        public static void UseCulture(string culture)
        {
            Context.Default.Culture = culture;
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
        }
    }

    [CollectionDefinition("Upgrader")]
    public class UpgraderCollection : ICollectionFixture<UpgraderFixture> { }
}
