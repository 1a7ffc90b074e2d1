/*
 * Starts the upgrader. It installs global exception handlers, ends other running instances and
 * requires the launcher argument. It then shows the login dialog and runs the main form only after
 * a successful login.
 */
using System;

using System.Windows.Forms;

namespace Mirorel.TP200.Upgrader
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // The handlers are installed before any form is created, so failures during login
                // are caught too. CatchException routes UI-thread exceptions to ThreadException.
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

                StopOtherCopys();

                // Without "fromLauncher" as the first argument, the program exits before showing
                // any window.
                if (args == null || args.Length == 0 || args[0] != "fromLauncher")
                {
                    Application.Exit();
                    return;
                }

                frmLogin login = new frmLogin();

                login.ShowDialog();

                if (login.DialogResult == DialogResult.OK)
                {
                    Application.Run(new frmMain());
                }
                else
                {
                    Application.Exit();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }


        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            HandleException(e.ExceptionObject as Exception);
        }

        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
        }

        /// <summary>
        /// All three exception routes end here: the exception collection dialog is shown modally,
        /// and the application then exits.
        /// </summary>
        static void HandleException(Exception ex)
        {
            frmExceptionCollect collect = new frmExceptionCollect(ex);

            collect.ShowDialog();

            Application.Exit();
        }


        /// <summary>
        /// Kills each other process with the same name, comparing process ids so the current one
        /// survives.
        /// </summary>
        static void StopOtherCopys()
        {
            var proc = System.Diagnostics.Process.GetCurrentProcess();
            var procs = System.Diagnostics.Process.GetProcessesByName(proc.ProcessName);

            if (procs.Length > 1)
            {
                foreach (var item in procs)
                {
                    if (item.Id != proc.Id)
                    {
                        item.Kill();
                    }
                }
            }


        }
    }
}
