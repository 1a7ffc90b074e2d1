/*
 * Wraps native functions in managed helpers. Calls into a native library with license, password
 * and diagnostic entry points turn its integer codes into bools, byte arrays or Base64 text. The
 * shell's SHFileOperation copies or deletes every top-level entry of a directory in one call. Both
 * directory helpers build the same kind of null-separated path list, filling a marshaled structure
 * that is passed by reference because it is a class.
 */
using System;
using System.Runtime.InteropServices;

namespace Mirorel.TP200.Upgrader
{
    public static class DllWrapper
    {
        /// <summary>
        /// Sequential Unicode layout that mirrors the shell's file-operation structure. The field
        /// order must not change, or the native call reads the wrong fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        class SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public wFunc wFunc;
            public string pFrom;
            public string pTo;
            public FILEOP_FLAGS fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }
        private enum wFunc : int
        {
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004,
        }
        private enum FILEOP_FLAGS : int
        {
            FOF_MULTIDESTFILES = 0x0001,
            FOF_CONFIRMMOUSE = 0x0002,
            FOF_SILENT = 0x0004,
            FOF_RENAMEONCOLLISION = 0x0008,
            FOF_NOCONFIRMATION = 0x0010,	//静默执行复制删除不显示对话框
            FOF_WANTMAPPINGHANDLE = 0x0020,
            FOF_ALLOWUNDO = 0x0040,
            FOF_FILESONLY = 0x0080,
            FOF_SIMPLEPROGRESS = 0x0100,
            FOF_NOCONFIRMMKDIR = 0x0200,
            FOF_NOERRORUI = 0x0400,
            FOF_NOCOPYSECURITYATTRIBS = 0x0800,
            FOF_NORECURSION = 0x1000,
            FOF_NO_CONNECTED_ELEMENTS = 0x2000,
            FOF_WANTNUKEWARNING = 0x4000,
            FOF_NORECURSEREPARSE = 0x8000,
        }
        /// <summary>
        /// 文件分隔符
        /// </summary>
        private const string FILE_SPLITER = "\0";
        /// <summary>
        /// Returns the module handle, or IntPtr.Zero when the library cannot be loaded.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string lpLibFileName);
        [DllImport("natwrap.dll", CharSet = CharSet.Unicode)]
        public static extern bool Output(string retFilename, string serialNo, string softName, string softVer, string lang);
        /// <summary>
        /// Fills the caller's buffer and returns the number of bytes written. It is reached only
        /// through LicenseDataBuffer.
        /// </summary>
        [DllImport("natwrap.dll", CharSet = CharSet.Unicode)]
        private static extern int OutputBuf(string serialNo, string softName, string softVer, string lang, byte[] buf, int ctype);
        [DllImport("natwrap.dll", CharSet = CharSet.Unicode)]
        public static extern string CalcPass(string serialNo);
        [DllImport("natwrap.dll", CharSet = CharSet.Auto)]
        private static extern int CheckPass(string serialNo,string password);
        [DllImport("natwrap.dll", CharSet = CharSet.Unicode)]
        public static extern int Diagnose(string retFile, string szStm32Id);
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int SHFileOperation(SHFILEOPSTRUCT lpFileOp);

        /// <summary>
        /// Passes the path and id straight to Diagnose. Only a result of 1 counts as success, and
        /// every other code gives false.
        /// </summary>
        public static bool EncryptBinFile(string filePath, string stm32Id)
        {
            int result = Diagnose(filePath, stm32Id);
            return result == 1;
        }
        /// <summary>
        /// The handle is dropped without FreeLibrary, so a library that loads stays loaded in the
        /// process.
        /// </summary>
        public static bool LoadDLLOK(string dllPath)
        {
            IntPtr ptr = LoadLibrary(dllPath);
            return ptr != IntPtr.Zero;
        }
        /// <summary>
        /// The native side writes into a fixed 4096-byte buffer. A positive count of 300 gives a
        /// 300-byte copy, and zero or a negative count gives an empty array.
        /// </summary>
        public static byte[] LicenseDataBuffer(string serialNo, string softName, string softVer, string lang, int ctype)
        {
            byte[] buf = new byte[4096];
            byte[] buf2 = new byte[0];
            int result = OutputBuf(serialNo, softName, softVer, lang, buf, (int)ctype);
            if (result > 0)
            {
                 buf2 = new byte[result];
                 Array.Copy(buf, 0, buf2, 0, result);
            }
            return buf2;
        }
        /// <summary>
        /// An empty buffer gives "" instead of an empty Base64 string.
        /// </summary>
        public static string LicenseDataBase64String(string serialNo, string softName, string softVer, string lang, int ctype)
        {
            byte[] buffers = LicenseDataBuffer(serialNo, softName, softVer, lang, ctype);
            if (buffers != null && buffers.Length > 0)
            {
                return Convert.ToBase64String(buffers);
            }
            else return "";
        }
        /// <summary>
        /// Only a native result of 1 means the password matches.
        /// </summary>
        public static bool CheckPassword(string serialNo, string password)
        {
            int result = CheckPass(serialNo, password);
            return result == 1;
        }
        /// <summary>
        /// Empty arguments give false. The target is created if it is missing. Files and
        /// subdirectories directly under the source are copied into the target without prompts. The
        /// result is true only when SHFileOperation returns 0.
        /// </summary>
        public static bool CopyDIRContentIntoDIR(string sourceDir, string targetDir)
        {
            if (string.IsNullOrEmpty(sourceDir) || string.IsNullOrEmpty(targetDir))
            {
                return false;
            }
            // Trailing backslashes are trimmed so that "C:\src\" and "C:\src" build the same list.
            sourceDir = sourceDir.TrimEnd(@"\".ToCharArray());
            targetDir = targetDir.TrimEnd(@"\".ToCharArray());
            if (!System.IO.Directory.Exists(targetDir))
            {
                System.IO.Directory.CreateDirectory(targetDir);
            }
            // Throws if the source does not exist, and the exception is not caught here.
            string[] AllEntries = System.IO.Directory.GetFileSystemEntries(sourceDir);
            if (sourceDir.Length == 0) { return true; }
            string pFrom = "";
            foreach (string name in AllEntries)
            {
                // For entries a.txt and sub, this builds "C:\src\a.txt\0C:\src\sub\0".
                pFrom += name + FILE_SPLITER;
            }
            // The shell reads pFrom as a list that ends with a double null, so one more separator
            // closes the list after the last entry.
            pFrom += FILE_SPLITER;

            SHFILEOPSTRUCT sHFILEOPSTRUCT = new SHFILEOPSTRUCT();
            sHFILEOPSTRUCT.wFunc = wFunc.FO_COPY;
            sHFILEOPSTRUCT.pFrom = pFrom;
            sHFILEOPSTRUCT.pTo = targetDir;
            // These flags suppress overwrite and create-directory confirmations, so existing files
            // in the target are replaced silently.
            sHFILEOPSTRUCT.fFlags = FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_NOCONFIRMMKDIR;
            return SHFileOperation(sHFILEOPSTRUCT) == 0;
        }
        /// <summary>
        /// Deletes everything inside the directory but keeps the directory itself. A missing
        /// directory gives false, and success requires a return of 0.
        /// </summary>
        public static bool ClearDirectory(string sourceDir)
        {
            if (string.IsNullOrEmpty(sourceDir))
            {
                return false;
            }
            sourceDir = sourceDir.TrimEnd(@"\".ToCharArray());
            if (!System.IO.Directory.Exists(sourceDir))
            {
                return false ;
            }
            string[] AllEntries = System.IO.Directory.GetFileSystemEntries(sourceDir);
            if (sourceDir.Length == 0) { return true; }
            string pFrom = "";
            foreach (string name in AllEntries)
            {
                pFrom += name + FILE_SPLITER;
            }
            pFrom += FILE_SPLITER;

            SHFILEOPSTRUCT sHFILEOPSTRUCT = new SHFILEOPSTRUCT();
            sHFILEOPSTRUCT.wFunc = wFunc.FO_DELETE;
            sHFILEOPSTRUCT.pFrom = pFrom;
            // FOF_ALLOWUNDO is not set, so the entries are deleted outright and not sent to the
            // Recycle Bin.
            sHFILEOPSTRUCT.fFlags = FILEOP_FLAGS.FOF_NOCONFIRMATION;
            return SHFileOperation(sHFILEOPSTRUCT) == 0;
        }
    }
}
