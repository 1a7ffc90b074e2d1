/*
 * Downloads an HTTP resource into a resumable temporary file and moves it to the target name when
 * it is complete. Download runs the attempts and the final reporting. Receive sends one possibly
 * ranged request and streams blocks into a TemporaryFile. DownloadCancel, typically called from
 * another thread, sets innerCancelled and aborts innerRequest to stop both. Events fire in order:
 * preparing, progress during Receive, then completed at the end of each Download call.
 */
using System;
using System.IO;
using System.Net;

namespace Mirorel.File
{
    /// <summary>
    /// 下载预准备事件的处理方法
    /// </summary>
    public delegate void DownloadPreparingEventHandler(object sender, DownloadPreparingEventArgs args);

    /// <summary>
    /// 下载进度改变事件的处理方法
    /// </summary>
    public delegate void DownloadProgressChangedEventHandler(object sender, DownloadProgressChangedEventArgs args);

    /// <summary>
    /// 下载结束事件的处理方法
    /// </summary>
    public delegate void DownloadCompletedEventHandler(object sender, DownloadCompletedEventArgs args);

    /// <summary>
    /// 临时文件下载完毕事件的处理方法, fileName为去除临时后缀的文件路径
    /// </summary>
    public delegate void CompletedEventHandler(object sender, string fileName);

    /// <summary>
    /// 临时文件下载进度变化事件的处理方法, progress为0~1
    /// </summary>
    public delegate void ProgressChangedEventHandler(object sender, double progress);

    /// <summary>
    /// HTTP文件下载类, 通过TemporaryFile写入可续传的临时文件; Download为阻塞调用, 事件在调用线程上触发
    /// </summary>
    public class Downloader
    {
        /// <summary>
        /// 下载开始前触发
        /// </summary>
        public event DownloadPreparingEventHandler OnDownloadPreparing;

        /// <summary>
        /// 下载进度变化时触发(0~100)
        /// </summary>
        public event DownloadProgressChangedEventHandler OnDownloadProgressChanged;

        /// <summary>
        /// 下载结束(完成, 取消或出错)时触发, NewFile为相对WorkingDirectory的文件名
        /// </summary>
        public event DownloadCompletedEventHandler OnDownloadCompleted;

        /// <summary>
        /// Set by DownloadCancel and polled by the loops in Download and Receive. Volatile so that
        /// a write from another thread is seen without a lock. Download resets it at the start of
        /// each call.
        /// </summary>
        private volatile bool innerCancelled;

        /// <summary>
        /// Request currently in flight, held only while Receive runs, so DownloadCancel can abort a
        /// blocking GetResponse or Read.
        /// </summary>
        private volatile HttpWebRequest innerRequest;

        /// <summary>
        /// 初始化Downloader类的新实例
        /// </summary>
        /// <param name="retryTimes">请求失败时的尝试次数</param>
        /// <param name="workingDirectory">文件保存目录</param>
        public Downloader(int retryTimes, string workingDirectory)
        {
            RetryTimes = retryTimes;
            WorkingDirectory = workingDirectory;
            // Defaults are 4096-byte blocks, no keep-alive and HTTP/1.1.
            BlockSize = 4096;
            KeepAlive = false;
            HttpProtocolVersion = "1.1";
        }

        /// <summary>
        /// 请求失败时的尝试次数
        /// </summary>
        public int RetryTimes { get; set; }

        /// <summary>
        /// 每次读取写入的字节数
        /// </summary>
        public int BlockSize { get; set; }

        public bool KeepAlive { get; set; }

        /// <summary>
        /// "1.0"或"1.1"
        /// </summary>
        public string HttpProtocolVersion { get; set; }

        /// <summary>
        /// 文件保存目录
        /// </summary>
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// 下载url到WorkingDirectory下的fileName, 返回时已触发OnDownloadCompleted
        /// </summary>
        public void Download(string url, string fileName)
        {
            innerCancelled = false;
            DateTime start = DateTime.Now;
            string newFile = Path.Combine(WorkingDirectory, fileName);
            // Partial data lives next to the target under the target name plus the temporary
            // suffix, so a later call for the same name can resume it.
            string tempFile = newFile + TemporaryFile.FILE_EXTENSION;
            Exception error = null;
            bool completed = false;

            if (OnDownloadPreparing != null)
            {
                OnDownloadPreparing(this, new DownloadPreparingEventArgs(url, fileName, null));
            }

            // Each pass is one attempt. A pass that returns normally ends the loop even when
            // Receive reports an incomplete file, and cancellation prevents further passes.
            for (int times = 0; !innerCancelled; times++)
            {
                try
                {
                    if (!Directory.Exists(WorkingDirectory)) Directory.CreateDirectory(WorkingDirectory);
                    // Any earlier file at the target path is deleted before each attempt.
                    if (System.IO.File.Exists(newFile)) System.IO.File.Delete(newFile);
                    completed = Receive(url, fileName, tempFile);
                    error = null;
                    break;
                }
                catch (Exception ex)
                {
                    error = ex;
                    // RetryTimes counts total attempts. With 3, failures at times 0, 1 and 2 end
                    // the loop after the third, because 2 + 1 >= 3. A value of 0 or 1 allows a
                    // single attempt.
                    if (times + 1 >= RetryTimes) break;
                }
            }

            // Only a fully written, uncancelled transfer is moved into place. A transfer that
            // returned without completing is reported as an IOException, and a cancelled one gets
            // no error.
            if (completed && !innerCancelled)
            {
                try
                {
                    TemporaryFile.RestoreCompletedTemporaryFile(tempFile, newFile);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }
            else if (error == null && !innerCancelled)
            {
                error = new IOException("Download incomplete: " + url);
            }

            if (OnDownloadCompleted != null)
            {
                // Cancellation reports a null error even when an attempt had failed. The elapsed
                // time covers every attempt plus the restore step.
                OnDownloadCompleted(this, new DownloadCompletedEventArgs(url, fileName, null, innerCancelled, DateTime.Now - start, innerCancelled ? null : error));
            }
        }

        /// <summary>
        /// 取消当前下载
        /// </summary>
        public void DownloadCancel()
        {
            innerCancelled = true;
            // The field is read once into a local because Receive's finally block can set it to
            // null between the check and Abort.
            var request = innerRequest;
            if (request != null)
            {
                request.Abort();
            }
        }

        /// <summary>
        /// 续传或新建临时文件并写入响应内容, 全部写完返回true
        /// </summary>
        private bool Receive(string url, string fileName, string tempFile)
        {
            TemporaryFile temp = TemporaryFile.CreateNewFromFile(tempFile);
            // A leftover temp file is resumed only if its header records the same URL. Otherwise
            // it is deleted and the download starts from zero.
            if (temp != null && (temp.Header == null || temp.Header.Url != url))
            {
                temp.Dispose();
                System.IO.File.Delete(tempFile);
                temp = null;
            }
            // The byte count already stored in the temp file becomes the start of the Range
            // request; it is 0 for a fresh file.
            ulong offset = temp == null ? 0 : temp.Header.CurrentContentLength;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.KeepAlive = KeepAlive;
            request.ProtocolVersion = HttpProtocolVersion == "1.0" ? HttpVersion.Version10 : HttpVersion.Version11;
            if (offset > 0)
            {
                request.AddRange((long)offset);
            }
            innerRequest = request;
            bool completed = false;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    // The resume is kept only on a 206 reply whose offset plus remaining length
                    // equals the originally recorded size. For example, with an original size of
                    // 1000 and an offset of 400, a ContentLength of 600 resumes, while a 200 reply
                    // or a ContentLength of 700 restarts the file.
                    if (temp != null && (response.StatusCode != HttpStatusCode.PartialContent
                        || temp.Header.OriginalContentLength != offset + (ulong)response.ContentLength))
                    {
                        // 服务器未续传或文件已变化, 重新下载
                        temp.Dispose();
                        System.IO.File.Delete(tempFile);
                        temp = null;
                    }
                    if (temp == null)
                    {
                        temp = TemporaryFile.CreateNew(tempFile, url, (ulong)response.ContentLength);
                    }
                    // completed is set inside TemporaryFile's callback, which also ends the read
                    // loop below.
                    temp.OnCompleted += (sender, file) => { completed = true; };
                    temp.OnProgressChanged += (sender, progress) =>
                    {
                        if (OnDownloadProgressChanged != null)
                        {
                            // Progress from 0 to 1 is truncated to a whole percent, so 0.456
                            // becomes 45.
                            OnDownloadProgressChanged(this, new DownloadProgressChangedEventArgs(url, fileName, null, (int)(progress * 100)));
                        }
                    };
                    // A BlockSize of zero or less falls back to 4096 bytes.
                    byte[] buffer = new byte[BlockSize > 0 ? BlockSize : 4096];
                    int len;
                    // Stops on cancellation, on completion, or at end of stream, when Read returns
                    // 0.
                    while (!innerCancelled && !completed && (len = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        temp.WriteBlock(buffer, 0, len);
                    }
                }
            }
            catch (WebException)
            {
                // An abort from DownloadCancel surfaces as a WebException and is swallowed here.
                // Other web failures propagate to Download's retry loop.
                if (!innerCancelled) throw;
            }
            finally
            {
                innerRequest = null;
                // The temp file is released on every path, so its partial data stays on disk for a
                // later resume.
                if (temp != null) temp.Dispose();
            }
            return completed;
        }
    }
}
