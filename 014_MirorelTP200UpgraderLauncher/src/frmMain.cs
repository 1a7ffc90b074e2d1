/*
 * Starts the configured main executable, first applying an update package if one is present.
 * OTAFile and ExecutableEntry come from the app settings and are resolved against the launcher's
 * folder. If the package file exists, a background task extracts it into a fresh folder under
 * unzip and zips the current top-level contents into backup. It then copies the extracted tree
 * over the working folder and removes the temporary folder and the package. Any exception during
 * these steps skips the rest of the update. LaunchMainApp then marshals to the UI thread, starts
 * the executable with the argument "fromLauncher" and exits the launcher.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ionic.Zip;
using Mirorel.TP200.UpgraderLauncher.Properties;

namespace Mirorel.TP200.UpgraderLauncher
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Folder holding the launcher's first module; the package, the executable, backup and
        /// unzip are all resolved against it.
        /// </summary>
        private string workDir;
        private string otafile;
        private string exeFile;
        private string backupPath;
        private string unzipPath;
        public frmMain()
        {
            InitializeComponent();

            workDir =
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            otafile = System.Configuration.ConfigurationManager.AppSettings["OTAFile"];
            exeFile = System.Configuration.ConfigurationManager.AppSettings["ExecutableEntry"];
            backupPath = Path.Combine(workDir, "backup");
            unzipPath = Path.Combine(workDir, "unzip");
            // Both folders exist before StartOTA and Backup write into them, so those methods
            // never check for them.
            if (!Directory.Exists(backupPath))
                Directory.CreateDirectory(backupPath);
            if (!Directory.Exists(unzipPath))
                Directory.CreateDirectory(unzipPath);
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            // With no executable entry there is nothing to launch, so the launcher quits without
            // trying an update.
            if (string.IsNullOrEmpty(exeFile))
            {
                this.Close();
                Application.Exit();
                return;
            }
            // No configured package name means the update step is skipped entirely.
            if (string.IsNullOrEmpty(otafile))
            {
                LaunchMainApp();
                return;
            }
            // 是否有升级包
            string otafilePath = Path.Combine(workDir, otafile);
            if (!File.Exists(otafilePath))
            {
                LaunchMainApp();
            }
            else
            {
                // 开始OTA
                StartOTA(otafilePath);
            }
        }

        /// <summary>
        /// 根据.bin文件启动OTA升级
        /// </summary>
        /// <param name="otafilePath"></param>
        private void StartOTA(string otafilePath)
        {
            // Runs on a thread-pool thread so Load returns and the form stays responsive;
            // LaunchMainApp is still called from here and marshals itself back.
            Task.Factory.StartNew(() =>
            {
                // An exception from any step abandons the steps after it, but the main app is
                // launched regardless.
                try
                {
                    // Ticks makes a new folder name on each run, so leftovers from an earlier run
                    // are not mixed in.
                    string otatempdir = Path.Combine(unzipPath, DateTime.Now.Ticks.ToString());
                    if (!Directory.Exists(otatempdir))
                    {
                        Directory.CreateDirectory(otatempdir);
                    }
                    // 将ota解压到临时目录
                    if (ExtractMoreTimes(otafilePath, otatempdir, 1))
                    {
                        // These match the entries Backup lists because both are built with
                        // Path.Combine(workDir, ...), which keeps earlier backups and extraction
                        // folders out of the archive.
                        string[] excludes = new string[] { unzipPath, backupPath };
                        // 备份原文件
                        Backup(otafilePath, otatempdir, excludes);

                        // 覆盖工作目录
                        MoveDirContentIntoDir(otatempdir, workDir);

                        // 删除缓存
                        DeleteDir(otatempdir);
                        // 删除升级包
                        File.Delete(otafilePath);
                    }
                }
                catch 
                {
                    // 有异常跳过这次的OTA
                }
                // 启动主程序
                LaunchMainApp();
            });
        }

        private void LaunchMainApp()
        {
            // Called from Load on the UI thread and from the update task on a worker thread;
            // Invoke reruns it on the UI thread so Close and Exit happen there.
            if (this.InvokeRequired)
            {
                this.Invoke(new NonParameterOperation(LaunchMainApp));
                return;
            }
            try
            {
                string filePath = Path.Combine(workDir, exeFile);
                // A failure to start the executable is swallowed; the launcher closes either way.
                Process.Start(new ProcessStartInfo(filePath)
                {
                    Arguments = "fromLauncher"
                });
            }
            catch { }
            this.Close();
            Application.Exit();
        }

        /// <summary>
        /// 多次解压
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="toDir"></param>
        /// <param name="times"></param>
        /// <returns></returns>
        private bool ExtractMoreTimes(string filePath, string toDir, int times)
        {
            // Example with times 2: the first read fails and times drops to 1, the second succeeds
            // and breaks with ok true. If every attempt fails, ok stays false.
            bool ok = false;
            if (times <= 0) times = 1;
            while (times > 0)
            {
                try
                {
                    // Encoding.Default decodes entry names with the system code page.
                    using (ZipFile CurrentUnzip = ZipFile.Read(filePath, new ReadOptions() { Encoding = Encoding.Default }))
                    {
                        CurrentUnzip.ExtractAll(toDir, ExtractExistingFileAction.OverwriteSilently);
                    }
                    ok = true;
                }
                catch (Exception)
                {
                    times--;
                    ok = false;
                    continue;
                }
                break;
            }
            return ok;
        }

        private void Backup(string otafilePath, string otatempdir, string[] excludes)
        {
            // Only top-level entries are listed, but AddDirectory pulls in each subfolder's full
            // contents.
            string[] entries =
                        Directory.GetFileSystemEntries(workDir, "*",
                            SearchOption.TopDirectoryOnly);
            // An empty working folder produces no backup archive.
            if (entries == null || entries.Length <= 0)
                return;
            // The name is the current time to the second, so each update gets its own archive.
            string backfilepath = Path.Combine(backupPath,
                DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip");
            using (ZipFile zipFile = new ZipFile())
            {
                for (int i = 0; i < entries.Length; i++)
                {
                    if (excludes != null && !excludes.Contains(entries[i]))
                    {
                        if (Directory.Exists(entries[i]))
                        {
                            zipFile.AddDirectory(entries[i], entries[i]);
                        }
                        else
                        {
                            zipFile.AddFile(entries[i]);
                        }
                    }
                }

                zipFile.Save(backfilepath);
            }
        }

        /// <summary>
        /// Copies rather than moves: the source tree is left intact for DeleteDir, and missing
        /// target folders are created as recursion descends.
        /// </summary>
        private void MoveDirContentIntoDir(string srcPath, string aimPath)
        {
            if (!Directory.Exists(aimPath))
            {
                Directory.CreateDirectory(aimPath);
            }

            string[] fileList = Directory.GetFileSystemEntries(srcPath);
            for (int i = 0; i < fileList.Length; i++)
            {
                string file = fileList[i];
                if (Directory.Exists(file))
                {
                    MoveDirContentIntoDir(file, Path.Combine(aimPath, Path.GetFileName(file)));
                }
                else
                {
                    string destPath = Path.Combine(aimPath, Path.GetFileName(file));
                    try
                    {
                        if (File.Exists(destPath))
                        {
                            FileInfo fileInfo = new FileInfo(destPath);
                            // File.Delete fails on read-only files, so the flag is cleared first.
                            if ((fileInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                            {
                                fileInfo.Attributes = System.IO.FileAttributes.Normal;
                            }
                            File.Delete(destPath);
                        }
                        File.Copy(file, destPath, true);
                    }
                    catch (Exception e)
                    {
                        // Rethrowing ends the copy, and StartOTA then skips the cleanup; files
                        // already copied remain in place.
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// Files are deleted one by one with read-only flags cleared, so the final Directory.Delete
        /// does not fail on them. failedContinue only governs whether a failure of that final
        /// delete is thrown.
        /// </summary>
        private void DeleteDir(string srcPath, bool failedContinue = true)
        {
            if (!Directory.Exists(srcPath))
            {
                return;
            }
            string[] fileList = Directory.GetFileSystemEntries(srcPath);
            foreach (var file in fileList)
            {
                if (Directory.Exists(file))
                {
                    // The nested call uses the default failedContinue of true.
                    DeleteDir(file);
                }
                else
                {
                    try
                    {
                        FileInfo fileInfo = new FileInfo(file);
                        if ((fileInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                        {
                            fileInfo.Attributes = System.IO.FileAttributes.Normal;
                        }
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            try
            {
                // The recursive flag removes any empty subfolders left after the file pass.
                Directory.Delete(srcPath, true);
            }
            catch (Exception ex)
            {
                if (!failedContinue)
                {
                    throw ex;
                }
            }
        }
    }
}
