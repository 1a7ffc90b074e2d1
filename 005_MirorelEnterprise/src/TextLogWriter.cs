/*
 * Static counterpart of the instance log writer: a single base path, "logs" beside the executing
 * assembly's first module, is set once by the static constructor. Each file write is serialized
 * through one process-wide lock. Text and exceptions become UTF-8 with a newline and go to
 * <base>/<yyyyMMdd>.log or to <base>/<yyyyMMdd>/<name>, dated from the local clock at each call.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;

namespace Mirorel.Enterprise
{
    public class TextLogWriter
    {
        private static string path;
        private static readonly object writeLock = new object();
        //------------------------------------------------
        static TextLogWriter()
        {
            // The static constructor runs once before first use. If creating the folder throws,
            // the type fails to initialize, and every later call throws
            // TypeInitializationException.
            path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName), "logs");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }
        //------------------------------------------------
        public static void Write(byte[] data, int offset, int count)
        {
            string filePath = Path.Combine(path, DateTime.Now.ToString("yyyyMMdd") + ".log");
            Write(filePath, data, offset, count);
        }
        //------------------------------------------------
        public static void Write(string filePath, byte[] data, int offset, int count)
        {
            // The lock covers only threads in this process. Another process that opens the same
            // file for writing while it is held gets an IOException.
            lock (writeLock)
            {
            using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
            {
                // Seeking to the end makes OpenOrCreate append instead of overwriting from the
                // start.
                if (fs.CanSeek)
                    fs.Seek(0, SeekOrigin.End);
                fs.Write(data, offset, count);
                fs.Close();
                fs.Dispose();
            }//end using
            }
        }
        //------------------------------------------------
        public static void Write(Exception ex)
        {
            string data = HelperRoutines.PrintExceptionMessageGraph(ex) + Environment.NewLine;
            byte[] buff = Encoding.UTF8.GetBytes(data);
            // Every exception entry ends with a newline so entries stay on separate lines.
            Write(buff, 0, buff.Length);
        }
        //------------------------------------------------
        public static void WriteLine(string msg)
        {
            byte[] buff = Encoding.UTF8.GetBytes(msg + Environment.NewLine);
            Write(buff, 0, buff.Length);
        }

        public static void WriteInDailyFold(string fnameWithExt, byte[] data, int offset, int count)
        {            
            string daily = DateTime.Now.ToString("yyyyMMdd");
            string dailypath = Path.Combine(path, daily);
            // This check runs outside the lock. Directory.CreateDirectory also succeeds when the
            // folder already exists, so two threads racing here both continue.
            if (!Directory.Exists(dailypath))
            {
                Directory.CreateDirectory(dailypath);
            }
            dailypath = Path.Combine(dailypath, fnameWithExt);
            Write(dailypath, data, offset, count);
        }

        public static void WriteInDailyFold(string fnameWithExt, Exception ex)
        {
            WriteLineInDailyFold(fnameWithExt,HelperRoutines.PrintExceptionMessageGraph(ex));
        }

        public static void WriteLineInDailyFold(string fnameWithExt , string msg)
        {
            byte[] buff = Encoding.UTF8.GetBytes(msg + Environment.NewLine);
            WriteInDailyFold(fnameWithExt, buff, 0, buff.Length);
        }
    }//TextLogWriter
}
