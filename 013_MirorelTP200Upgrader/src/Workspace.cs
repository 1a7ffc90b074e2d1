using System;
using System.IO;

namespace Mirorel.TP200.Upgrader
{
    /// <summary>
    /// Resolves folders under the TP200 folder in common application data and creates each one on
    /// first use. A null or empty argument means that default location.
    /// </summary>
    class Workspace
    {
        /// <summary>
        /// Get the TP200 Workspace. Create it if it is not exist.
        /// </summary>
        /// <param name="basedir"></param>
        /// <returns></returns>
        public static string EnsureWorkspace(string basedir)
        {
            if (string.IsNullOrEmpty(basedir)) {
                basedir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }

            // For example, basedir "C:\ProgramData" gives "C:\ProgramData\TP200".
            string tp200 = Path.Combine(basedir, "TP200");
            if (!Directory.Exists(tp200)) {
                Directory.CreateDirectory(tp200);
            }
            return tp200;
        }

        /// <summary>
        /// Create download workspace for downloading
        /// </summary>
        /// <param name="workspaceDir"></param>
        /// <returns></returns>
        public static string EnsureDownloadWorkspace(string workspaceDir)
        {
            if (string.IsNullOrEmpty(workspaceDir)) {
                workspaceDir = EnsureWorkspace(null);
            }

            // UpgradeManager uses this folder as the downloader's working directory.
            string downloadDir = Path.Combine(workspaceDir, "download");
            if (!Directory.Exists(downloadDir)) {
                Directory.CreateDirectory(downloadDir);
            }
            return downloadDir;
        }

        /// <summary>
        /// Create app workspace
        /// </summary>
        /// <param name="workspaceDir"></param>
        /// <returns></returns>
        public static string EnsureAppDownloadWorkspace(string workspaceDir)
        {
            if (string.IsNullOrEmpty(workspaceDir)) {
                workspaceDir = EnsureWorkspace(null);
            }

            string downloadDir = Path.Combine(workspaceDir, "appdownload");
            if (!Directory.Exists(downloadDir)) {
                Directory.CreateDirectory(downloadDir);
            }
            return downloadDir;
        }

        /// <summary>
        /// Clean all there data under TP200 workspace
        /// </summary>
        /// <param name="basedir">Default is null, then the common application data folder is used</param>
        /// <returns>TP200 workspace directory</returns>
        public static string CleanWorkspace(string basedir)
        {
            if (string.IsNullOrEmpty(basedir)) {
                basedir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }

            string tp200 = Path.Combine(basedir, "TP200");
            if (Directory.Exists(tp200)) {
                Directory.Delete(tp200, true);
            }
            return tp200;
        }
    }
}
