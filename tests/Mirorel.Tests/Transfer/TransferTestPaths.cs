using System;
using System.IO;
using Aliyun.OSS;

namespace Mirorel.Tests.Transfer
{
    /// <summary>
    /// Gives each test its own folder and points the OSS stand-in at a folder of this run.
    /// </summary>
    internal static class TransferTestPaths
    {
        private static readonly string root = Path.Combine(Path.GetTempPath(), "mirorel-transfer-" + Guid.NewGuid().ToString("N"));

        public static string NewFolder()
        {
            OssClient.LocalRoot = Path.Combine(root, "oss");
            string dir = Path.Combine(root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
