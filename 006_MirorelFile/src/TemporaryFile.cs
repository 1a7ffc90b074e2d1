/*
 * Manages a resumable download's temporary file, laid out as a binary header followed by the
 * downloaded bytes. A TemporaryFile either creates a fresh file with a new header or reopens an
 * existing one and parses its header. WriteBlock then appends data at the end and rewrites the
 * header in place, so the stored progress always matches the bytes on disk. When the current
 * length equals the original length, the stream is closed and progress 1 and completion are
 * raised. RestoreCompletedTemporaryFile later copies the content after the header into the final
 * file and deletes the temporary one, while TemporaryFileHeader holds the layout and its
 * big-endian conversions.
 */
using System;
using System.IO;

namespace Mirorel.File
{
    /// <summary>
    /// 临时文件管理类
    /// </summary>
    public class TemporaryFile : IDisposable
    {
        /// <summary>
        /// 临时文件扩展名
        /// </summary>
        public const string FILE_EXTENSION = ".XTMP~";

        #region Fields
        
        /// <summary>
        /// 下载完成事件
        /// </summary>
        public event CompletedEventHandler OnCompleted;

        /// <summary>
        /// 下载进度变化事件
        /// </summary>
        public event ProgressChangedEventHandler OnProgressChanged;

        /// <summary>
        /// 临时文件流类
        /// </summary>
        private FileStream innerFileStream;

        /// <summary>
        /// 临时文件是否已销毁
        /// </summary>
        private bool innerIsDisposed; 

        /// <summary>
        /// 下载是否已完成
        /// </summary>
        private bool innerIsCompleted; 

        /// <summary>
        /// 临时文件的物理路径
        /// </summary>
        private string innerPath; 

        #endregion

        #region Constructor

        /// <summary>
        /// 初始化TemporaryFile类的新实例
        /// </summary>
        /// <param name="path">文件保存绝对路径</param>
        /// <param name="url">文件下载地址</param>
        /// <param name="contentLength">文件总长度</param>
        private TemporaryFile(string path, string url, ulong contentLength)
        {
            this.innerIsDisposed = false;
            this.innerPath = path;
            this.innerIsCompleted = false;
            // Create truncates any older file here, so nothing past the new header remains and
            // later blocks are appended right after it.
            this.innerFileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);

            // The new header starts with zero stored bytes and is written at once, reserving 20
            // bytes plus the UTF-8 URL at the start of the file; for example, a 10-byte URL makes
            // a 30-byte header and content begins at offset 30.
            var header = new TemporaryFileHeader();
            header.CurrentContentLength = 0;
            header.OriginalContentLength = contentLength;
            header.Url = url;
            Header = header;
            UpdateHeader();
        }

        /// <summary>
        /// 初始化TemporaryFile类的新实例
        /// </summary>
        /// <param name="path">文件保存绝对路径</param>
        private TemporaryFile(string path)
        {
            innerIsDisposed = false;
            innerIsCompleted = false;
            innerPath = path;
            // FileMode.Open throws if the file is missing, which is why CreateNewFromFile checks
            // for its existence first.
            innerFileStream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite);

            //先读取header原始长度
            var headerSource = new byte[20];
            // The first 20 bytes hold the fixed fields; bytes 16 to 19 give ContentIndex, the full
            // header length including the URL, which sizes the second read.
            innerFileStream.Seek(0, SeekOrigin.Begin);
            innerFileStream.Read(headerSource, 0, headerSource.Length);
            var contentIndex = TemporaryFileHeader.ParseContentIndex(headerSource, 16);

            //再读取header真实长度
            var realSource = new byte[contentIndex];
            innerFileStream.Seek(0, SeekOrigin.Begin);
            innerFileStream.Read(realSource, 0, realSource.Length);

            // The header is read again from offset 0 at its full length so FromBytes can take the
            // URL bytes between offset 20 and ContentIndex.
            Header = TemporaryFileHeader.FromBytes(realSource, 0);
        }

        #endregion

        #region Methods

        /// <summary>
        /// 从实例化一个TemporaryFile类的新实例
        /// </summary>
        /// <param name="filePath">文件保存绝对路径</param>
        /// <param name="url">文件下载地址</param>
        /// <param name="contentLength">文件总长度</param>
        /// <returns>TemporaryFile类的实例, 失败则返回null</returns>
        public static TemporaryFile CreateNew(string filePath, string url, ulong contentLength)
        {
            // A null or empty path gives null instead of an exception; file system errors from the
            // constructor still throw.
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            return new TemporaryFile(filePath, url, contentLength);
        }

        /// <summary>
        /// 从文件实例化一个TemporaryFile类的新实例
        /// </summary>
        /// <param name="filePath">包含头文件的文件绝对路径</param>
        /// <returns>TemporaryFile类的实例, 失败则返回null</returns>
        public static TemporaryFile CreateNewFromFile(string filePath)
        { 
            // Returns null when no file exists at the path, so callers must check the result.
            if (string.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath))
            {
                return null;
            }
            return new TemporaryFile(filePath);
        }

        /// <summary>
        /// 获取TemporaryFile的头部DTO
        /// </summary>
        public TemporaryFileHeader Header { get; private set; }

        /// <summary>
        /// 将指定字节序列写入文件
        /// </summary>
        /// <param name="content">要写入的字节序列</param>
        /// <param name="offset">从字节序列的哪个位置开始写入</param>
        /// <param name="count">写入字节个数</param>
        public void WriteBlock(byte[] content, int offset, int count)
        {
            // After completion the stream has been disposed, so later writes are ignored instead
            // of touching a closed stream.
            if (innerIsCompleted)
            {
                return;
            }
            // Checked before writing so an already full file completes without appending; with
            // contentLength 0 the first call completes and writes nothing.
            if (PostCompletedIfNecessary())
            {
                return;
            }
            // UpdateHeader leaves the position just after the header, so each block is appended at
            // the end to keep blocks in arrival order.
            innerFileStream.Seek(0, SeekOrigin.End);
            innerFileStream.Write(content, offset, count);
            // The header is rewritten and flushed after every block, so reopening the file reports
            // exactly how many bytes are already stored.
            Header.CurrentContentLength += (uint)count;
            UpdateHeader();
            if (!PostCompletedIfNecessary())
            {
                // Progress is a fraction from 0 to 1, e.g. 2048 of 8192 bytes gives 0.25; it is
                // skipped when this block finishes the file because PostCompletedIfNecessary
                // already reported 1.
                PostProgressChanged((double)Header.CurrentContentLength / Header.OriginalContentLength);
            }
        }

        /// <summary>
        /// 还原一个下载完毕的临时文件
        /// </summary>
        /// <param name="tempFile">临时文件的原始路径</param>
        /// <param name="newFile">还原后的文件路径</param>
        public static void RestoreCompletedTemporaryFile(string tempFile, string newFile = "")
        {
            if (string.IsNullOrEmpty(tempFile))
            {
                return;
            }
            if (string.IsNullOrEmpty(newFile))
            {
                // The default target removes every occurrence of the extension from the path, e.g.
                // "a.zip.XTMP~" becomes "a.zip".
                newFile = tempFile.Replace(FILE_EXTENSION, "");
            }

            using (var temp = new FileStream(tempFile, FileMode.Open, FileAccess.Read))
            {
                //先读取header原始长度
                var originalSize = new byte[20];
                temp.Seek(0, SeekOrigin.Begin);
                temp.Read(originalSize, 0, originalSize.Length);
                // Same two-step header read as the reopening constructor: fixed 20 bytes first,
                // then the full header length.
                var contentIndex = TemporaryFileHeader.ParseContentIndex(originalSize, 16);

                //再读取header真实长度
                var realSize = new byte[contentIndex];
                temp.Seek(0, SeekOrigin.Begin);
                temp.Read(realSize, 0, realSize.Length);

                var header = TemporaryFileHeader.FromBytes(realSize, 0);


                // Content starts right after the header, at ContentIndex.
                temp.Seek(contentIndex, SeekOrigin.Begin);
                //开始读取临时文件内容并写入新文件
                byte[] buf = new byte[4096];
                int len = 0;
                // Number of 4096-byte reads, rounded up: 10000 stored bytes give 2 full reads plus
                // a remainder of 1808, so 3 reads.
                var seg = header.CurrentContentLength / (ulong)buf.Length;
                if (header.CurrentContentLength % (ulong)buf.Length > 0)
                {
                    seg += 1;
                }
                // With no stored content no target file is created, but the temporary file is
                // still deleted below.
                if (seg > 0)
                {
                    // FileMode.CreateNew throws if the target already exists, so an existing file
                    // is never overwritten.
                    using (var newFileStream = new FileStream(newFile, FileMode.CreateNew, FileAccess.Write))
                    {
                        newFileStream.Seek(0, SeekOrigin.Begin);
                        for (ulong i = 0; i < seg; i++)
                        {
                            // The last read returns only the remainder, so len, not the buffer
                            // size, is written.
                            len = temp.Read(buf, 0, buf.Length);
                            newFileStream.Write(buf, 0, len);
                        }
                    }
                }
            }

            // Deletion happens after both using blocks have closed their streams; an exception
            // earlier leaves the temporary file in place.
            System.IO.File.Delete(tempFile);
        }

        /// <summary>
        /// 文件是否已下载完毕,下载完毕则触发下载完毕事件OnCompleted
        /// </summary>
        /// <returns></returns>
        private bool PostCompletedIfNecessary()
        {
            // Completion needs exact equality of the two lengths; the stream is closed before the
            // events fire, so handlers see a file this object no longer holds open.
            if (Header.OriginalContentLength == Header.CurrentContentLength)
            {
                innerIsCompleted = true;
                Dispose();
                PostProgressChanged(1);
                PostCompleted();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据当前Header值刷新文件头部
        /// </summary>
        /// <param name="needFlush"></param>
        private void UpdateHeader(bool needFlush = true)
        {
            // The header is always written at offset 0 over the old one; its length depends only
            // on the URL, so with an unchanged URL it covers exactly the old header bytes.
            innerFileStream.Seek(0, SeekOrigin.Begin);
            var data = Header.ToBytes();
            innerFileStream.Write(data, 0, data.Length);
            if (needFlush)
            {
                innerFileStream.Flush();
            }
        }

        /// <summary>
        /// 抛出下载完毕事件
        /// </summary>
        private void PostCompleted()
        {
            // Raised only when handlers are attached, passing the path with the temporary
            // extension removed.
            if (OnCompleted != null)
            {
                OnCompleted(this, GetCompletedFileName);
            }
        }

        /// <summary>
        /// 抛出下载进度变化事件
        /// </summary>
        /// <param name="progress">0~1</param>
        private void PostProgressChanged(double progress)
        {
            if (OnProgressChanged != null)
            {
                OnProgressChanged(this, progress);
            }
        }

        /// <summary>
        /// 获取下载完毕的文件名(去除临时文件后缀)
        /// </summary>
        private string GetCompletedFileName { get { return innerPath.Replace(FILE_EXTENSION, ""); } }

        /// <summary>
        /// 销毁当前对象
        /// </summary>
        public void Dispose()
        {
            // The flag makes repeated Dispose calls do nothing, including the call made on
            // completion.
            if (!innerIsDisposed)
            {
                innerFileStream.Close();
                innerFileStream.Dispose();
                innerIsDisposed = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// 临时文件头部
    /// 由8B原始长度 + 8B当前长度 + 4B header实际长度 + bytes requestUrl组成
    /// </summary>
    public class TemporaryFileHeader
    {
        public ulong OriginalContentLength { get; set; }

        public ulong CurrentContentLength { get; set; }

        /// <summary>
        /// Total header length, 20 fixed bytes plus the UTF-8 URL; it is recomputed whenever Url is
        /// set.
        /// </summary>
        public uint ContentIndex { get; private set; }

        private string innerUrl;

        public string Url
        {
            get
            {
                return innerUrl;
            }
            set
            {
                innerUrl = value;
                // For example, a 10-byte UTF-8 URL gives ContentIndex 30.
                ContentIndex = (uint)(System.Text.Encoding.UTF8.GetBytes(Url).Length + 20);
            }
        }

        /// <summary>
        /// Big-endian layout: bytes 0 to 7 original length, 8 to 15 current length, 16 to 19
        /// ContentIndex, then the URL bytes.
        /// </summary>
        public byte[] ToBytes()
        {
            var urlBytes = System.Text.Encoding.UTF8.GetBytes(Url);
            var target = new byte[20 + urlBytes.Length];
            Array.Copy(UInt642ByteArray(OriginalContentLength), 0, target, 0, 8);
            Array.Copy(UInt642ByteArray(CurrentContentLength), 0, target, 8, 8);
            Array.Copy(UInt2ByteArray(ContentIndex), 0, target, 16, 4);
            Array.Copy(urlBytes, 0, target, 20, urlBytes.Length);
            return target;
        }

        public static TemporaryFileHeader FromBytes(byte[] source, int startIndex)
        {
            var header = new TemporaryFileHeader();
            // An array of exactly 20 bytes, as a header with an empty URL would produce, also
            // gives null.
            if (source == null || source.Length <= 20)
            {
                return null;
            }
            // An out-of-range start index falls back to 0 instead of throwing.
            if (startIndex < 0 || startIndex > source.Length - 20)
            {
                startIndex = 0;
            }
            var tempLong = new byte[8];
            Array.Copy(source, startIndex, tempLong, 0, 8);
            // Casting the long back to ulong keeps the bit pattern, so lengths above long.MaxValue
            // round-trip.
            header.OriginalContentLength = (ulong)ByteArray2Int64(tempLong);
            Array.Copy(source, startIndex + 8, tempLong, 0, 8);
            header.CurrentContentLength = (ulong)ByteArray2Int64(tempLong);

            var tempInt = new byte[4];
            Array.Copy(source, startIndex + 16, tempInt, 0, 4);
            header.ContentIndex = (uint)(ByteArray2Int(tempInt));

            // URL length is the stored ContentIndex minus the 20 fixed bytes.
            var url = new byte[header.ContentIndex - 20];
            Array.Copy(source, startIndex + 20, url, 0, url.Length);
            // Setting Url recomputes ContentIndex from the decoded text, which equals the stored
            // value when the bytes are valid UTF-8.
            header.Url = System.Text.Encoding.UTF8.GetString(url);
            return header;
        }

        /// <summary>
        /// Reads the 4 bytes at startIndex without checking the array length; callers pass 16 to
        /// reach the ContentIndex field.
        /// </summary>
        public static uint ParseContentIndex(byte[] source, int startIndex)
        {
            var tempInt = new byte[4];
            Array.Copy(source, startIndex, tempInt, 0, 4);
            return (uint)(ByteArray2Int(tempInt));
        }

        /// <summary>
        /// Most significant byte first, e.g. 30 becomes 00 00 00 1E, matching ByteArray2Int.
        /// </summary>
        private static byte[] UInt2ByteArray(uint source)
        {
            var target = new byte[4];
            target[0] = (byte)(source >> 24);
            target[1] = (byte)(source >> 16);
            target[2] = (byte)(source >> 8);
            target[3] = (byte)(source);
            return target;
        }

        /// <summary>
        /// Values above int.MaxValue come out negative here, and the caller's cast to uint restores
        /// the original bits.
        /// </summary>
        private static int ByteArray2Int(byte[] source)
        { 
            return ((source[0] & 0xFF)<<24) 
                | ((source[1] & 0xFF)<<16) 
                | ((source[2] & 0xFF)<<8) 
                | (source[3] & 0xFF);
        }

        /// <summary>
        /// Most significant byte first, the inverse of ByteArray2Int64.
        /// </summary>
        private static byte[] UInt642ByteArray(ulong source)
        {
            var target = new byte[8];

            target[0] = (byte)(source >> 56);
            target[1] = (byte)(source >> 48);
            target[2] = (byte)(source >> 40);
            target[3] = (byte)(source >> 32);
            target[4] = (byte)(source >> 24);
            target[5] = (byte)(source >> 16);
            target[6] = (byte)(source >> 8);
            target[7] = (byte)(source);

            return target;
        }

        private static long ByteArray2Int64(byte[] source)
        {
            return ((long)(source[0] & 0xFF) << 56)
                | ((long)(source[1] & 0xFF) << 48)
                | ((long)(source[2] & 0xFF) << 40)
                | ((long)(source[3] & 0xFF) << 32)
                | ((long)(source[4] & 0xFF) << 24)
                | ((long)(source[5] & 0xFF) << 16)
                | ((long)(source[6] & 0xFF) << 8)
                | (long)(source[7] & 0xFF);
        }
    }
}
