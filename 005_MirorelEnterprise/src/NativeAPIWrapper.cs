using System.Runtime.InteropServices;

namespace Mirorel.Enterprise
{
    /// <summary>
    /// NativeAPIWrapper
    /// </summary>
    public static class NativeAPIWrapper
    {
        /// <summary>
        /// Win32 returns -1 as the invalid-handle value. Passed as hFile to CreateFileMapping, it
        /// asks for a mapping backed by the paging file.
        /// </summary>
        public const int INVALID_HANDLE_VALUE = -1;
        /// <summary>
        /// After CreateFileMapping succeeds, GetLastError returns this code when a mapping with the
        /// same name already existed.
        /// </summary>
        public const int ERROR_ALREADY_EXISTS = 183;
        # region CreateFileMapping
        /// <summary>CreateFileMapping - http://www.pinvoke.net/default.aspx/kernel32/CreateFileMapping.html
        /// </summary>
        public const int FILE_MAP_COPY = 0x00000001;
        /// <summary>
        /// <field name="FILE_MAP_WRITE">2</field>
        /// </summary>
        public const int FILE_MAP_WRITE = 0x00000002;
        /// <summary>
        /// <field name="FILE_MAP_READ">4</field>
        /// </summary>
        public const int FILE_MAP_READ = 0x00000004;
        /// <summary>
        /// 6 is FILE_MAP_WRITE | FILE_MAP_READ, that is 2 | 4.
        /// </summary>
        public const int FILE_MAP_ALL_ACCESS = 6;
        public const int PAGE_READONLY = 0x02;
        public const int PAGE_READWRITE = 0x04;
        public const int PAGE_WRITECOPY = 0x08;
        public const int PAGE_EXECUTE = 0x10;
        public const int PAGE_EXECUTE_READ = 0x20;
        public const int PAGE_EXECUTE_READWRITE = 0x40;
        public const int SEC_COMMIT = 0x8000000;
        public const int SEC_IMAGE = 0x1000000;
        public const int SEC_NOCACHE = 0x10000000;
        public const int SEC_RESERVE = 0x4000000;
        /*
         http://www.pinvoke.net/default.aspx/kernel32.getlasterror
        */
        [DllImport("Kernel32.dll", EntryPoint = "GetLastError")]
        public extern static int GetLastError();
        /*
         http://www.pinvoke.net/default.aspx/kernel32.createfilemapping
        */
        [DllImport("Kernel32.dll", EntryPoint = "CreateFileMapping")]
        public extern static System.IntPtr CreateFileMapping(System.IntPtr hFile, // handle to file
      System.IntPtr lpAttributes, // optional security attributes
      uint flProtect, // protection for mapping object
      uint dwMaximumSizeHigh, // high-order 32 bits of object size
      uint dwMaximumSizeLow, // low-order 32 bits of object size
      string lpName // name of file-mapping object
      );
        /*
         http://www.pinvoke.net/default.aspx/kernel32.openfilemapping
        */
        [DllImport("Kernel32.dll", EntryPoint = "OpenFileMapping")]
        public extern static System.IntPtr OpenFileMapping(uint dwDesiredAccess, // access mode
      int bInheritHandle, // inherit flag
      string lpName // object name
      );
        /*
         http://www.pinvoke.net/default.aspx/kernel32.mapviewoffile
        */
        [DllImport("Kernel32.dll", EntryPoint = "MapViewOfFile")]
        public extern static System.IntPtr MapViewOfFile(System.IntPtr hFileMappingObject, // handle to file-mapping object
      uint dwDesiredAccess, // access mode
      uint dwFileOffsetHight, // high-order 32 bits of file offset
      uint dwFileOffsetLow, // low-order 32 bits of file offset
      uint dwNumberOfBytesToMap // number of bytes to map
      );
        /// <summary>
        /// Returns nonzero on success. Each view from MapViewOfFile is unmapped here before its
        /// mapping handle goes to CloseHandle.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "UnmapViewOfFile")]
        public extern static int UnmapViewOfFile(System.IntPtr lpBaseAddress);
        /*
         http://www.pinvoke.net/default.aspx/kernel32.closehandle
        */
        [DllImport("Kernel32.dll", EntryPoint = "CloseHandle")]
        public extern static int CloseHandle(System.IntPtr hObject);
        #endregion
        #region Audio API
        /// <summary>
        /// Beep
        /// </summary>
        /// <param name="frequency"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        [DllImport("Kernel32.dll", EntryPoint = "Beep")]
        public extern static bool Beep(int frequency, int duration);
        #endregion
        #region Font API
        /// <summary>
        /// SetTextCharacterExtra
        /// </summary>
        /// <param name="hdc"></param>
        /// <param name="nCharExtra"></param>
        /// <returns></returns>
        [DllImport("gdi32.dll", EntryPoint = "SetTextCharacterExtra")]
        public extern static int SetTextCharacterExtra(System.IntPtr hdc, int nCharExtra);
        #endregion
        #region  Components API
        /// <summary>
        /// http://www.pinvoke.net/default.aspx/kernel32/LoadLibrary.html
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern System.IntPtr LoadLibrary(string path);
        /// <summary>
        /// http://www.pinvoke.net/default.aspx/kernel32/getprocaddress.html
        /// </summary>
        /// <param name="lib"></param>
        /// <param name="modname"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern System.IntPtr GetProcAddress(System.IntPtr lib, string modname);
        /// <summary>
        /// http://www.pinvoke.net/default.aspx/kernel32/FreeLibrary.html
        /// </summary>
        /// <param name="lib"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FreeLibrary(System.IntPtr lib);
        /// <summary>
        /// http://www.pinvoke.net/default.aspx/kernel32.formatmessage
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "FormatMessage")]
        public extern static int FormatMessage(int flag, ref System.IntPtr source, int msgid, int langid, ref string buf, int size, ref System.IntPtr args);
        /// <summary>
        /// Looks up the system message text for a Win32 error code. msg stays null when
        /// FormatMessage writes nothing back.
        /// </summary>
        public static string GetSysErrMsg(int errCode)
        {
            System.IntPtr tempptr = System.IntPtr.Zero;
            string msg = null;
            // The same zero pointer is passed as both source and arguments, and 255 is the size
            // argument.
            NativeAPIWrapper.FormatMessage(4352 + 512, ref tempptr, errCode, 0, ref msg, 255, ref tempptr);
            return msg;
        }
        #endregion
    }
}
