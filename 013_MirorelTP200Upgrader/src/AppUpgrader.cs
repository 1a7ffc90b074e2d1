/*
 * Downloads an application package from a URL into a download workspace and then moves it into the
 * target directory as ota.zip. UpgradeApp starts the download either on a new background thread or
 * on the caller's thread. The volatile started flag blocks repeated calls, and Cancel clears it so
 * that a worker thread that has not yet begun skips the download. The Downloader's completion
 * event does the final move. CheckAppVersion is a separate static remote call that shares no state
 * with the download path.
 */
using System.Collections.Specialized;
using System.Linq;
using Mirorel.File;
using System.Threading;
using System.IO;
using Mirorel.Enterprise;
using System.Net;
using Mirorel.RPC;
using DownloadProgressChangedEventArgs = Mirorel.File.DownloadProgressChangedEventArgs;
using DownloadProgressChangedEventHandler = Mirorel.File.DownloadProgressChangedEventHandler;

namespace Mirorel.TP200.Upgrader
{
    class AppUpgrader
    {
        private Downloader downloader;
        private string targetDir;
        /// <summary>
        /// Volatile because the worker thread reads it while Cancel may write it from another
        /// thread.
        /// </summary>
        private volatile bool started;
        private Thread t;
        public AppUpgrader(string targetPath)
        {
            string workingDir = Workspace.EnsureAppDownloadWorkspace(null);
            downloader = new Downloader(5, workingDir);
            downloader.BlockSize = 8192;
            downloader.KeepAlive = true;
            downloader.HttpProtocolVersion = "1.1";
            downloader.OnDownloadCompleted += new DownloadCompletedEventHandler(downloader_OnDownloadCompleted);
            downloader.OnDownloadPreparing += new DownloadPreparingEventHandler(downloader_OnDownloadPreparing);
            downloader.OnDownloadProgressChanged += new DownloadProgressChangedEventHandler(downloader_OnDownloadProgressChanged);
            started = false;
            t = null;
            targetDir = targetPath;
        }
        private void downloader_OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
        }
        private void downloader_OnDownloadPreparing(object sender, DownloadPreparingEventArgs args)
        {
        }
        /// <summary>
        /// Returns without action on cancellation or error. Otherwise it takes the file that
        /// Downloader saved in its working directory under args.NewFile and moves it to
        /// targetDir\ota.zip. Any IO exception is swallowed, so the caller is told nothing of a
        /// failed move.
        /// </summary>
        private void downloader_OnDownloadCompleted(object sender, DownloadCompletedEventArgs args)
        {
            if (args.Cancelled)
            {
                return;
            }
            if (args.Error != null)
            {
                return;
            }
            try
            {
                string from = Path.Combine(downloader.WorkingDirectory, args.NewFile);
                string to = Path.Combine(targetDir, "ota.zip"); 
                // File.Move throws when the destination already exists, so an earlier ota.zip is
                // removed first and the new package replaces it.
                if (System.IO.File.Exists(to)) System.IO.File.Delete(to);
                System.IO.File.Move(from, to);

            }
            catch { }
        }
        /// <summary>
        /// The saved file name is the last path segment of the URL, so ".../pkg/app.zip" is saved
        /// as "app.zip". Only Cancel clears started, so any call after the first does nothing until
        /// Cancel runs. With sync set to true, the call blocks until Download returns.
        /// </summary>
        public void UpgradeApp(string url,bool sync=false)
        {
            if (started) return;
            if (!sync)
            {
                
                t = new Thread(() =>
                {
                    // The worker thread takes both cultures from the application context so that
                    // localized text from the downloader matches the app setting.
                    Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Context.Default.Culture);
                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
                    // started is checked again here so that a Cancel made before the thread runs
                    // prevents the download.
                    if (started) downloader.Download(url, Path.GetFileName(url));
                });
                started = true;
                t.Start();

            }
            else
            {
                started = true;
                downloader.Download(url, Path.GetFileName(url));
            }
        }

        /// <summary>
        /// When no thread was created, only the flag is cleared. Otherwise the downloader is asked
        /// to cancel and the thread gets up to one second to finish. Abort is used only if one of
        /// those calls throws.
        /// </summary>
        public void Cancel()
        {
            started = false;
            if (t != null)
            {
                try
                {
                    downloader.DownloadCancel();
                    t.Join(1000);
                }catch{
                    t.Abort();
                }
            }
        }
        /// <summary>
        /// Sends the access token and the current version to the remote "PCCheckVersion" service
        /// and returns the reply as a string. Any exception gives "", so callers cannot tell a
        /// failure apart from an empty reply.
        /// </summary>
        public static string CheckAppVersion(string currentVersion)
        {
            try
            {
                NameValueCollection postParameters = new NameValueCollection();
                postParameters.Add("token", Context.Default.AccessToken);
                postParameters.Add("ver", currentVersion);
                return Mirorel.RPC.RemoteServiceHelper.CallRemoteService<string>(postParameters, "PCCheckVersion", (object obj) => { return obj.ToString(); });
            }
            catch
            {
                return "";
            }
        }
    }
}
