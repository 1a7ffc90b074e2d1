/*
 * Uploads one file or stream to an OSS bucket with progress reports, and offers static helpers for
 * a one-shot put, delete, batch delete and prefix-based rename. An instance holds the source (Path
 * or Stream), bucket, key and user metadata. Add starts PutObject on a thread-pool thread, while
 * AddSync blocks and returns the result. SDK progress flows through StreamProgressCallback into
 * PostOssProgressChangedEvent. That method ends the upload state and disposes any file this class
 * opened once progress reaches 100 or an error arrives. Until that end event, IsUploading makes
 * both Add and AddSync refuse a second upload on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Aliyun.OSS;
using Aliyun.OSS.Common;
using System.IO;
using Aliyun.OSS.Model;
using System.Collections.Specialized;

namespace Mirorel.Transfer.AliOss
{
    /// <summary>
    /// Handler signature for OssProgressChanged; the sender is the manager doing the upload.
    /// </summary>
    public delegate void OssProgressChangedEventHandler(OssObjectManager sender, OssProgressChangedEventArgs args);

    /// <summary>
    /// One progress report: percent done, the error if the upload failed (otherwise null), and the
    /// local path and key it belongs to.
    /// </summary>
    public class OssProgressChangedEventArgs : EventArgs
    {
        public double Progress { get; private set; }
        public Exception Error { get; private set; }
        public string Path { get; private set; }
        public string OssKey { get; private set; }
        public OssProgressChangedEventArgs(double progress, Exception ex, string path, string osskey)
        {
            this.Progress = progress;
            this.Error = ex;
            this.Path = path;
            this.OssKey = osskey;
        }
    }

    public class OssObjectManager : OssManager
    {
        public event OssProgressChangedEventHandler OssProgressChanged;
        /// <summary>
        /// Single exit for every progress and error report. A report with an error, or with
        /// progress of 100 or more, counts as the end. It clears IsUploading so the instance can
        /// upload again, and disposes a FileStream opened by Add or AddSync. Exceptions from this
        /// cleanup and from subscribers are swallowed, so they never reach the SDK callback or the
        /// worker thread.
        /// </summary>
        private void PostOssProgressChangedEvent(OssProgressChangedEventArgs args)
        {
            try
            {
                if (args.Error != null || args.Progress >= 100d)
                {
                    this.IsUploading = false;
                    if (FileStream != null)
                    {
                        FileStream.Dispose();
                        FileStream = null;
                    }
                }
            }
            catch { }

            if (this.OssProgressChanged != null)
            {
                try
                {
                    this.OssProgressChanged(this, args);
                }
                catch { }
            }
        }
        /// <summary>
        /// Local file to upload; used only when Stream is null.
        /// </summary>
        public string Path { get; set; }
        public bool IsUploading { get; private set; }
        public string BucketName { get; private set; }
        public string OssKey { get; private set; }
        /// <summary>
        /// Caller-supplied source that takes precedence over Path; this class does not dispose it.
        /// </summary>
        public Stream Stream { get; set; }
        /// <summary>
        /// File opened from Path by Add or AddSync and owned by this instance. It is disposed when
        /// the end event is posted, or before the next upload opens a new one.
        /// </summary>
        private FileStream FileStream { get; set; }

        /// <summary>
        /// Each key becomes one user-metadata entry on the put request.
        /// </summary>
        public NameValueCollection Parameters { get; private set; }

        protected OssObjectManager() : base()
        {
            IsUploading = false;
        }

        protected OssObjectManager(OssClient client) : base(client)
        {
            IsUploading = false;
        }

        public OssObjectManager(OssClient client, string path, string bucketName, string key, NameValueCollection parameters) : this(client)
        {
            this.Path = path;
            this.BucketName = bucketName;
            this.OssKey = key;
            this.Parameters = parameters;
        }

        /// <summary>
        /// 使用流上传
        /// </summary>
        public OssObjectManager(OssClient client, string path, string bucketName, string key, NameValueCollection parameters, Stream stream) : this(client, path, bucketName, key, parameters)
        {
            this.Stream = stream;
        }

        /// <summary>
        /// Starts an asynchronous upload. It returns false only when an upload is already running
        /// or the source, bucket or key is missing. Otherwise it returns true, even when setup
        /// throws; that failure goes out through OssProgressChanged with progress 100 and the
        /// error.
        /// </summary>
        public bool Add()
        {
            if (this.IsUploading)
            {
                return false;
            }

            // Needs Path or Stream, plus both BucketName and OssKey; for example, Path empty but
            // Stream set passes.
            if ((string.IsNullOrEmpty(this.Path) && this.Stream == null) || (string.IsNullOrEmpty(this.BucketName) || string.IsNullOrEmpty(this.OssKey)))
            {
                return false;
            }

            try
            {
                // Set before any work, so a later call is refused until the end event clears it.
                this.IsUploading = true;
                // Releases a file left over from an earlier upload before a new one is opened.
                if (this.FileStream != null)
                {
                    this.FileStream.Dispose();
                    this.FileStream = null;
                }

                if (this.Stream == null)
                {
                    // FileShare.Read lets other readers open the file during the upload but not
                    // writers.
                    this.FileStream = System.IO.File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
                }

                var req = new PutObjectRequest(BucketName, OssKey, this.Stream == null ? this.FileStream : this.Stream);
                if (this.Parameters != null && this.Parameters.Count > 0)
                {
                    foreach (var pk in this.Parameters.Keys)
                    {
                        // A key holding several values in the NameValueCollection is sent as one
                        // comma-joined value, because that is what its string indexer returns.
                        req.Metadata.UserMetadata.Add(pk.ToString(), this.Parameters[pk.ToString()]);
                    }
                }
                // The SDK raises this while sending; each call is turned into a percentage report.
                req.StreamTransferProgress += new EventHandler<StreamTransferProgressArgs>(this.StreamProgressCallback);

                Action act = delegate()
                {
                    Client.PutObject(req);
                };
                // PutObject runs on a thread-pool thread. Progress comes through
                // StreamProgressCallback, an error through TransportAsyncCallback.
                act.BeginInvoke(new AsyncCallback(TransportAsyncCallback), act);

                // True here means the upload was started, not that it finished; completion arrives
                // as a progress event of 100.
                return true;
            }
            catch (OssException ex)
            {
                // Reported as an end event, so IsUploading is cleared and any opened file is
                // disposed.
                this.PostOssProgressChangedEvent(new OssProgressChangedEventArgs(100d, ex, this.Path, this.OssKey));
            }
            catch (Exception ex)
            {
                this.PostOssProgressChangedEvent(new OssProgressChangedEventArgs(100d, ex, this.Path, this.OssKey));
            }
            return true;
        }

        /// <summary>
        /// Same checks and setup as Add, but PutObject runs on the calling thread and its result is
        /// returned. Null means the call was refused or failed; failures are also posted as an end
        /// event carrying the error.
        /// </summary>
        public PutObjectResult AddSync()
        {
            if (this.IsUploading)
            {
                return null;
            }

            if ((string.IsNullOrEmpty(this.Path) && this.Stream == null) || (string.IsNullOrEmpty(this.BucketName) || string.IsNullOrEmpty(this.OssKey)))
            {
                return null;
            }

            try
            {
                this.IsUploading = true;
                if (this.FileStream != null)
                {
                    this.FileStream.Dispose();
                    this.FileStream = null;
                }

                if (this.Stream == null)
                {
                    this.FileStream = System.IO.File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
                }

                var req = new PutObjectRequest(BucketName, OssKey, this.Stream == null ? this.FileStream : this.Stream);
                if (this.Parameters != null && this.Parameters.Count > 0)
                {
                    foreach (var pk in this.Parameters.Keys)
                    {
                        req.Metadata.UserMetadata.Add(pk.ToString(), this.Parameters[pk.ToString()]);
                    }
                }
                req.StreamTransferProgress += new EventHandler<StreamTransferProgressArgs>(this.StreamProgressCallback);

                // IsUploading and the file are released by the end event raised when progress
                // reaches 100 during this call, not by this method.
                return Client.PutObject(req);
            }
            catch (OssException ex)
            {
                this.PostOssProgressChangedEvent(new OssProgressChangedEventArgs(100d, ex, this.Path, this.OssKey));
            }
            catch (Exception ex)
            {
                this.PostOssProgressChangedEvent(new OssProgressChangedEventArgs(100d, ex, this.Path, this.OssKey));
            }
            return null;
        }

        private bool AddStream(Stream stream)
        {
            var req = new PutObjectRequest(BucketName, OssKey, stream);
            if (this.Parameters != null && this.Parameters.Count > 0)
            {
                foreach (var pk in this.Parameters.Keys)
                {
                    req.Metadata.UserMetadata.Add(pk.ToString(), this.Parameters[pk.ToString()]);
                }
            }
            req.StreamTransferProgress += new EventHandler<StreamTransferProgressArgs>(this.StreamProgressCallback);

            Action act = delegate()
            {
                Client.PutObject(req);
            };
            act.BeginInvoke(new AsyncCallback(TransportAsyncCallback), act);

            return true;
        }

        /// <summary>
        /// Runs when the background PutObject finishes. EndInvoke rethrows any exception from
        /// PutObject, and that exception is posted as an end event with progress 100. A successful
        /// finish posts nothing here, because success was already reported by progress reaching
        /// 100.
        /// </summary>
        private void TransportAsyncCallback(IAsyncResult ar)
        {
            try
            {
                ((Action)ar.AsyncState).EndInvoke(ar);
            }
            catch (Exception ex)
            {
                this.PostOssProgressChangedEvent(new OssProgressChangedEventArgs(100d, ex, this.Path, this.OssKey));
            }
            // this finalizes handle/registered wait
            if (ar.IsCompleted)
            {
                ar.AsyncWaitHandle.Dispose();
            }
        }

        /// <summary>
        /// If building or posting the report throws, an error report at progress 0 goes out
        /// instead; it still counts as the end because Error is set.
        /// </summary>
        private void StreamProgressCallback(object sender, StreamTransferProgressArgs args)
        {
            try
            {
                // Worked example: 512 of 2048 bytes gives 25.0. An empty stream (TotalBytes 0) is done at 100.
                double progress = args.TotalBytes == 0 ? 100d : (double)args.TransferredBytes / (double)args.TotalBytes * 100.0;
                this.PostOssProgressChangedEvent(new OssProgressChangedEventArgs(progress, null, this.Path, this.OssKey));
            }
            catch (Exception ex)
            {
                this.PostOssProgressChangedEvent(new OssProgressChangedEventArgs(0d, ex, this.Path, this.OssKey));
            }
        }

        /// <summary>
        /// Blocking put of a local file with no progress events. User metadata is sent only when
        /// parameters has entries, and any exception becomes false.
        /// </summary>
        public static bool Add(OssClient client, string path, string bucketName, string key, NameValueCollection parameters)
        {
            try
            {
                if (parameters == null || parameters.Count == 0)
                {
                    client.PutObject(bucketName, key, path);
                }
                else
                {
                    ObjectMetadata md = new ObjectMetadata();
                    foreach (var pk in parameters.Keys)
                    {
                        md.UserMetadata.Add(pk.ToString(), parameters[pk.ToString()]);
                    }

                    client.PutObject(bucketName, key, path, md);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes one object and returns false on any exception; ReKey ignores this result.
        /// </summary>
        public static bool Delete(OssClient client, string bucketName, string key)
        {
            try
            {
                client.DeleteObject(bucketName, key);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Renames by copy then delete, because storage has no rename. The source is deleted only
        /// after the copy returns OK. Afterwards, with isReKeyChild, every key that starts with the
        /// old key is moved the same way, one page of 100 at a time.
        /// </summary>
        public static bool ReKey(OssClient client, string bucketName, string key, string newkey, bool isReKeyChild = true)
        {
            try
            {
                // Nothing is copied, listed or moved unless the exact old key exists; otherwise
                // the method returns false.
                if (client.DoesObjectExist(bucketName, key))
                {
                    var copyResult = client.CopyObject(new CopyObjectRequest(bucketName, key, bucketName, newkey));

                    // The status is compared by its enum name, so only a 200 OK response deletes
                    // the source. Any other status leaves both objects in place.
                    if (copyResult.HttpStatusCode.ToString() == "OK")
                    {
                        Delete(client, bucketName, key);
                    }

                    // An empty marker lists from the start, and each page's NextMarker resumes
                    // after the last key returned.
                    string marker = "";
                    ObjectListing result;
                    List<string> keys = new List<string>();

                    do
                    {
                        // With isReKeyChild false the loop exits before the first listing, so no
                        // child keys are collected.
                        if (!isReKeyChild) break;
                        var listObjectsRequest = new ListObjectsRequest(bucketName) { MaxKeys = 100, Prefix = key, Marker = marker };
                        result = client.ListObjects(listObjectsRequest);
                        foreach (var summary in result.ObjectSummaries)
                        {
                            // Every page is read before any key is moved, so the copies and
                            // deletes below cannot shift the pages being read.
                            keys.Add(summary.Key);
                        }
                        marker = result.NextMarker;
                    } while (result.IsTruncated);

                    // Example: key "a/b" and newkey "c/d" turn "a/b/x.jpg" into "c/d/x.jpg". The
                    // prefix match is plain text, so "a/bc" also becomes "c/dc".
                    foreach (var it in keys)
                    {
                        // Only the prefix is the old key; the rest of the name is kept.
                        var s = newkey + it.Substring(key.Length);

                        // A failed child copy leaves that child in place and does not change the
                        // result.
                        if (client.CopyObject(new CopyObjectRequest(bucketName, it, bucketName, s)).HttpStatusCode.ToString() == "OK")
                        {
                            Delete(client, bucketName, it);
                        }
                    }
                    // True once the top key is handled, even if some child moves failed.
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Batch-deletes the given keys and, when isDelChild is true, every object whose key starts
        /// with any of them. A null or empty list returns true with nothing done. Any exception
        /// stops the work and returns false, possibly after some deletes have already run.
        /// </summary>
        public static bool Deletes(OssClient client, string bucketName, List<string> keys, bool isDelChild = true)
        {
            try
            {
                if (keys != null && keys.Count > 0)
                {
                    var deleteObjectsRequest = new DeleteObjectsRequest(bucketName, keys);

                    client.DeleteObjects(deleteObjectsRequest);

                    // Children are listed after the given keys are deleted, so the listing no
                    // longer returns those exact keys.
                    if (isDelChild)
                    {
                        var rkeys = new List<string>();
                        foreach (var key in keys)
                        {
                            string marker = "";
                            ObjectListing result;

                            do
                            {
                                var listObjectsRequest = new ListObjectsRequest(bucketName) { MaxKeys = 100, Prefix = key, Marker = marker };
                                result = client.ListObjects(listObjectsRequest);
                                foreach (var summary in result.ObjectSummaries)
                                {
                                    // A key that matches more than one given prefix is collected
                                    // once for each prefix.
                                    rkeys.Add(summary.Key);
                                }
                                marker = result.NextMarker;
                            } while (result.IsTruncated);
                        }

                        // One batch delete takes at most 1000 keys.
                        for (int i = 0; rkeys != null && i < rkeys.Count; i += 1000)
                        {
                            // Example: 2,350 collected keys go out as ranges of 1000, 1000 and
                            // 350.
                            deleteObjectsRequest = new DeleteObjectsRequest(bucketName, rkeys.GetRange(i, Math.Min(1000, rkeys.Count - i)));

                            client.DeleteObjects(deleteObjectsRequest);
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
