/*
 * Downloads the selected upgrade packages one at a time on a worker thread and installs each into
 * a target directory. UpgradePackage stores the package in currentData and the destination in
 * targetDir, then starts a download; the downloader's event handlers read currentData, set its
 * localized Status and forward it to the listener. On a successful download, Upgrade extracts the
 * zip into a per-package folder under "~temp", strips a four-character prefix from each extracted
 * file name, copies the result into targetDir and deletes the folder. The volatile started flag is
 * shared between the worker loop and Cancel, which clears it to stop the loop.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Mirorel.TP200.Upgrader
{
    public class UpgradeManager
    {
        /// <summary>
        /// Downloader instance
        /// </summary>
        private readonly File.Downloader downloader;

        /// <summary>
        /// Upgrade manager's upgrade status listener
        /// </summary>
        private readonly IUpgradeStatusListener listener;

        /// <summary>
        /// Current data
        /// </summary>
        private UpgradeData currentData;

        /// <summary>
        /// Aim directory for upgrading
        /// </summary>
        private string targetDir;

        /// <summary>
        /// Started
        /// </summary>
        private volatile bool started;

        /// <summary>
        /// Working thread
        /// </summary>
        private Thread t;

        /// <summary>
        /// The downloader works in the "download" folder of the common TP200 workspace and uses
        /// 1024*1024 = 1,048,576-byte blocks. Handlers are attached here, before any download
        /// starts, so every event reaches the listener.
        /// </summary>
        public UpgradeManager(IUpgradeStatusListener statusListener)
        {
            string workingDir = Workspace.EnsureDownloadWorkspace(null);
            downloader = new Mirorel.File.Downloader(5, workingDir);
            downloader.BlockSize = 1024 * 1024;
            downloader.KeepAlive = true;
            downloader.HttpProtocolVersion = "1.0";
            downloader.OnDownloadCompleted += new File.DownloadCompletedEventHandler(downloader_OnDownloadCompleted);
            downloader.OnDownloadPreparing += new File.DownloadPreparingEventHandler(downloader_OnDownloadPreparing);
            downloader.OnDownloadProgressChanged += new File.DownloadProgressChangedEventHandler(downloader_OnDownloadProgressChanged);

            listener = statusListener;
            started = false;
            t = null;
        }

        private void downloader_OnDownloadProgressChanged(object sender, File.DownloadProgressChangedEventArgs args)
        {
            // The field is read once into a local so the whole handler works on one object even if
            // UpgradePackage replaces currentData meanwhile.
            UpgradeData data = this.currentData;
            if (data != null) {
                data.Progress = args.ProgressPercentage;
                Localizer.Localize(new Action<Enterprise.Localization.ILocalizationManager>((m) =>
                {
                    data.Status = m.Text("Downloading");
                }));
                if (listener != null) listener.OnStatusChanged(data);
            }
        }

        private void downloader_OnDownloadPreparing(object sender, File.DownloadPreparingEventArgs args)
        {
            UpgradeData data = this.currentData;
            if (data != null) {
                Localizer.Localize(new Action<Enterprise.Localization.ILocalizationManager>((m) =>
                {
                    data.Status = m.Text("DownloadPrepare");
                }));
                if (listener != null) listener.OnStatusChanged(data);
            }
        }

        /// <summary>
        /// Cancelled and errored downloads report a result without a preceding OnStatusChanged,
        /// while install outcomes send OnStatusChanged first and then OnUpgradeResult.
        /// </summary>
        private void downloader_OnDownloadCompleted(object sender, File.DownloadCompletedEventArgs args)
        {
            UpgradeData data = this.currentData;
            if (data != null) {
                if (args.Cancelled) {
                    Localizer.Localize(new Action<Enterprise.Localization.ILocalizationManager>((m) =>
                    {
                        data.Status = m.Text("UpgradeCancel");
                    }));
                    if (listener != null) listener.OnUpgradeResult(false, data);
                } else if (args.Error != null) {
                    Localizer.Localize(new Action<Enterprise.Localization.ILocalizationManager>((m) =>
                    {
                        data.Status = m.Text("UpgradeFailed");
                    }));
                    if (listener != null) listener.OnUpgradeResult(false, data);
                } else {
                    // download completed
                    Localizer.Localize(new Action<Enterprise.Localization.ILocalizationManager>((m) =>
                    {
                        data.Status = m.Text("Upgrading");
                    }));
                    if (listener != null) listener.OnStatusChanged(data);

                    // upgrade
                    try {
                        // The zip lies in the working directory under the name the downloader
                        // reports, and extraction happens under "~temp" inside that same
                        // directory.
                        if (!Upgrade(
                            Path.Combine(downloader.WorkingDirectory, args.NewFile),
                            Path.Combine(downloader.WorkingDirectory, "~temp"))) {

                            Localizer.Localize(new Action<Enterprise.Localization.ILocalizationManager>((m) =>
                            {
                                data.Status = m.Text("UpgradeFailed");
                            }));
                            if (listener != null) listener.OnStatusChanged(data);
                            if (listener != null) listener.OnUpgradeResult(false, data);
                        } else {
                            Localizer.Localize(new Action<Enterprise.Localization.ILocalizationManager>((m) =>
                            {
                                data.Status = m.Text("UpgradeCompleted");
                            }));
                            if (listener != null) listener.OnStatusChanged(data);
                            if (listener != null) listener.OnUpgradeResult(true, data);
                        }
                    } catch {
                        Localizer.Localize(new Action<Enterprise.Localization.ILocalizationManager>((m) =>
                        {
                            data.Status = m.Text("UpgradeFailed");
                        }));
                        if (listener != null) listener.OnStatusChanged(data);
                        if (listener != null) listener.OnUpgradeResult(false, data);
                    }
                }
            }
        }

        /// <summary>
        /// Upgrade package
        /// </summary>
        /// <param name="data">Package data</param>
        /// <param name="toDir">Directory that will be upgraded</param>
        public void UpgradePackage(UpgradeData data, string toDir)
        {
            // Both fields must be set before Download starts because the event handlers and
            // Upgrade read them.
            this.currentData = data;
            this.targetDir = toDir;
            // Original must be a download.tp20m; with any other type the cast yields null and the
            // next line throws.
            download.tp20m package = data.Original as download.tp20m;
            // The local file is named after the last path segment of data.Name, so "pkg/a.zip" is
            // saved as "a.zip".
            this.downloader.Download(package.url, Path.GetFileName(data.Name));
        }

        /// <summary>
        /// Upgrade packages
        /// </summary>
        /// <param name="data">Upgrade data collections</param>
        /// <param name="toDir">Directory that will be upgraded</param>
        public void UpgradePackages(UpgradeData[] data, string toDir)
        {
            // started is cleared only by Cancel, so once a run has begun, later calls do nothing
            // until Cancel is called.
            if (started) return;
            t = new Thread(new ThreadStart(delegate
                {
                    // The worker thread takes the configured culture, so culture-dependent work on
                    // it, including the culture name passed to RemoveLowerVersions, follows that
                    // setting.
                    Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Context.Default.Culture);
                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
                    foreach (UpgradeData d in data) {
                        // Checking before and after each package lets Cancel stop the loop without
                        // starting another package.
                        if (!started) break;
                        if (d.Enabled && d.Selected) UpgradePackage(d, toDir);
                        if (!started) break;
                    }
                }));
            // started is set before Start so the thread's first check sees true; setting it later
            // could let the loop break immediately.
            started = true;
            t.Start();
        }

        /// <summary>
        /// Cancel
        /// </summary>
        public void Cancel()
        {
            // Clearing the flag first stops the loop; the running download is then cancelled, and
            // the thread gets up to 1000 ms to finish. A Join timeout returns false and does not
            // abort; Abort runs only if cancelling or joining throws.
            started = false;
            if (t != null) {
                try {
                    downloader.DownloadCancel();
                    t.Join(1000);
                } catch {
                    t.Abort();
                }
            }
        }

        /// <summary>
        /// Removes downloaded zips and the "~temp" area. Errors deleting individual files
        /// propagate, but failure of the final directory removal is ignored.
        /// </summary>
        public void CleanDownloadWorkspace()
        {
            DeleteDir(this.downloader.WorkingDirectory);
        }

        /// <summary>
        /// Returns false when the zip is missing or cannot be extracted. The temp folder is named
        /// Code + "__" + NewVersion, so code "A1" and version "2.0" give "~temp\A1__2.0".
        /// </summary>
        private bool Upgrade(string zipFile, string workDir)
        {
            if (!System.IO.File.Exists(zipFile))
                return false;

            // ensure work dir is exist
            if (!Directory.Exists(workDir)) {
                Directory.CreateDirectory(workDir);
            }

            // ensure temp dir is exist
            string tempDir = Path.Combine(workDir, this.currentData.Code + "__" + this.currentData.NewVersion);
            if (!Directory.Exists(tempDir)) {
                Directory.CreateDirectory(tempDir);
            }

            // decompress zip file into temp dir
            if (ExtractMoreTimes(zipFile, tempDir, 1)) {
                // check whether that hash file exists
                string[] hashFiles = Directory.GetFiles(tempDir, "*.*", SearchOption.AllDirectories);
                // An archive with no files counts as success; nothing is copied.
                if (hashFiles == null || hashFiles.Length < 1) {
                    return true;
                }
                // rename hash files to normal files
                for (int i = 0; i < hashFiles.Length; i++) {
                    // Each extracted file loses the first four characters of its name, so
                    // "abcdfoo.dat" becomes "foo.dat". If a file with the new name already exists,
                    // Move throws and the completion handler reports failure.
                    System.IO.File.Move(hashFiles[i], NoHashFilePath(hashFiles[i]));
                }
                // move temp dir's content to target dir
                MoveDirContentIntoDir(tempDir, this.targetDir, true);
                try {
                    // re-parser [<name>.dat.cfg] to ensure that higher version DAT will be take effective.
                    hashFiles = Directory.GetFiles(tempDir, "*.cfg", SearchOption.AllDirectories);
                    if (hashFiles != null && hashFiles.Length == 1) {
                        // we need to transpose it to the file path that target directory holds
                        string transposedPath = hashFiles[0].Substring(0, hashFiles[0].Length - 7).Replace(
                            tempDir.TrimEnd('\\'), targetDir.TrimEnd('\\'));
                        // re-parser them
                        LocalDataSourceProvider.RemoveLowerVersions(transposedPath, Thread.CurrentThread.CurrentCulture.Name);
                    }
                } finally {
                    // The temp folder is removed whether or not RemoveLowerVersions throws. With
                    // failedContinue false, a failed removal throws, and the handler reports it as
                    // failure.
                    DeleteDir(tempDir, false);
                }
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Extract [zipFile] into directory [toDir], try to extract for [times]
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="toDir"></param>
        /// <returns></returns>
        private bool ExtractMoreTimes(string filePath, string toDir, int times)
        {
            bool result = false;
            // A count of zero or less is treated as one attempt; each failed attempt uses one. The
            // only caller passes 1.
            if (times <= 0) {
                times = 1;
            }
            while (times > 0) {
                try {
                    // Entry names are decoded with the system's default code page. Existing files
                    // are overwritten silently, so leftovers from an earlier attempt or run do not
                    // stop extraction.
                    using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(filePath, new Ionic.Zip.ReadOptions() { Encoding = System.Text.Encoding.Default })) {
                        zip.ExtractAll(toDir, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                    }
                    result = true;
                    break;
                } catch (Exception) {
                    --times;
                    result = false;
                    continue;
                }
            }
            return result;
        }

        private string NoHashFilePath(string hashFile)
        {
            // A null or empty path gives null. A file name shorter than four characters makes
            // Substring throw.
            if (string.IsNullOrEmpty(hashFile))
                return null;
            string dir = Path.GetDirectoryName(hashFile);
            string file = Path.GetFileName(hashFile);
            file = file.Substring(4);
            return Path.Combine(dir, file);
        }

        /// <summary>
        /// 移动文件夹
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="aimPath"></param>
        /// <param name="osCopy"></param>
        private void MoveDirContentIntoDir(string srcPath, string aimPath, bool osCopy = false)
        {
            // Files are copied, not moved, so the source stays intact. With osCopy on Windows NT,
            // the whole copy goes to DllWrapper; otherwise subfolders are copied recursively and
            // read-only targets are made writable and deleted first so the overwrite can succeed.
            if (!Directory.Exists(aimPath)) {
                Directory.CreateDirectory(aimPath);
            }

            // shell32 (SHFileOperation) exists on Windows only; elsewhere the managed copy below is used
            if (osCopy && Environment.OSVersion.Platform == PlatformID.Win32NT) {
                DllWrapper.CopyDIRContentIntoDIR(srcPath, aimPath);
                return;
            }

            string[] fileList = Directory.GetFileSystemEntries(srcPath);
            foreach (string file in fileList) {
                if (Directory.Exists(file)) {
                    MoveDirContentIntoDir(file, Path.Combine(aimPath, Path.GetFileName(file)), osCopy);
                } else {
                    try {
                        string target = Path.Combine(aimPath, Path.GetFileName(file));
                        if (System.IO.File.Exists(target)) {
                            FileInfo fi = new FileInfo(target);
                            if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                fi.Attributes = FileAttributes.Normal;
                            System.IO.File.Delete(target);
                        }
                        System.IO.File.Copy(file, target, true);
                    } catch (Exception e) {
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// The same copy, but the cancel check runs before each entry, including inside subfolders,
        /// and returns at once, leaving a partial copy. reporter receives each source file path
        /// before that file is copied.
        /// </summary>
        private void MoveDirContentIntoDir(string srcPath, string aimPath, Action<string> reporter, Func<bool> checkCancel)
        {
            if (!Directory.Exists(aimPath)) {
                Directory.CreateDirectory(aimPath);
            }

            string[] fileList = Directory.GetFileSystemEntries(srcPath);
            foreach (string file in fileList) {
                if (checkCancel != null && checkCancel()) {
                    return;
                }

                if (Directory.Exists(file)) {
                    MoveDirContentIntoDir(file, Path.Combine(aimPath, Path.GetFileName(file)), reporter, checkCancel);
                } else {
                    try {
                        if (reporter != null)
                        {
                            reporter(file);
                        }
                        string target = Path.Combine(aimPath, Path.GetFileName(file));
                        if (System.IO.File.Exists(target)) {
                            FileInfo fi = new FileInfo(target);
                            if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                                fi.Attributes = FileAttributes.Normal;
                            }
                            System.IO.File.Delete(target);
                        }
                        System.IO.File.Copy(file, target, true);
                    } catch (Exception e) {
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// Read-only files are made writable before deletion. Nested calls use the default
        /// failedContinue, so only the top-level Directory.Delete follows the caller's flag, and
        /// file deletion errors always propagate.
        /// </summary>
        public static void DeleteDir(string srcPath, bool failedContinue = true)
        {
            if (!Directory.Exists(srcPath)) {
                // delete nothing
            } else {
                string[] fileList = Directory.GetFileSystemEntries(srcPath);
                foreach (string file in fileList) {
                    // determine whether it is a file
                    if (Directory.Exists(file)) {
                        DeleteDir(file);
                    } else {
                        try {
                            FileInfo fi = new FileInfo(file);
                            if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                                fi.Attributes = FileAttributes.Normal;
                            }
                            System.IO.File.Delete(file);
                        } catch (Exception e) {
                            throw e;
                        }
                    }
                }

                try {
                    Directory.Delete(srcPath, true);
                } catch (Exception e) {
                    if (!failedContinue) {
                        throw e;
                    }
                }
            }
        }
    }
}
