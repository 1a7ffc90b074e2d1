/*
 * Lists places where upgrade files can be written: every ready removable drive, plus an optional
 * configured folder that is treated as an inserted device. Each entry records its root path and
 * free bytes, and entries keep drive enumeration order with the folder last.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace Mirorel.TP200.Upgrader
{
    /// <summary>
    /// 可移动磁盘(设备)信息
    /// </summary>
    public static class DiskManager
    {
        public class LocalDriverInfo
        {
            /// <summary>
            /// 盘符根目录, 即升级目标目录
            /// </summary>
            public string Label { get; set; }

            /// <summary>
            /// 可用空间(字节)
            /// </summary>
            public long FreeSpace { get; set; }
        }

        /// <summary>
        /// 列出已就绪的可移动磁盘; 配置appSettings["DeviceFolder"]指定的目录(相对程序目录)存在时, 作为已插入的设备一并列出
        /// (Linux下Mono不报告可移动磁盘, 该目录代替设备)
        /// </summary>
        public static List<LocalDriverInfo> GetRemovableDrives()
        {
            List<LocalDriverInfo> drives = new List<LocalDriverInfo>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // Drives that are not ready are skipped, because reading their free space would
                // throw.
                if (drive.DriveType == DriveType.Removable && drive.IsReady)
                {
                    drives.Add(new LocalDriverInfo() { Label = drive.RootDirectory.FullName, FreeSpace = drive.AvailableFreeSpace });
                }
            }
            string folder = ConfigurationManager.AppSettings["DeviceFolder"];
            if (!string.IsNullOrEmpty(folder))
            {
                // A relative setting is resolved against the program's base directory, so "device"
                // becomes that directory plus "device".
                folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder));
                if (Directory.Exists(folder))
                {
                    // The reported free space is that of the drive holding the folder, not a quota
                    // for the folder.
                    drives.Add(new LocalDriverInfo() { Label = folder, FreeSpace = new DriveInfo(folder).AvailableFreeSpace });
                }
            }
            return drives;
        }
    }
}
