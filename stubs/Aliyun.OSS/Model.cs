// Stand-in for the request, result and listing types of the Aliyun OSS SDK (Aliyun.OSS);
// only the members Mirorel.Transfer uses, for the local-folder OssClient stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Aliyun.OSS.Model;

namespace Aliyun.OSS
{
    /// <summary>
    /// This stub holds only user metadata; the SDK's ObjectMetadata also carries standard headers
    /// such as ContentType and ContentLength.
    /// </summary>
    public class ObjectMetadata
    {
        public IDictionary<string, string> UserMetadata { get; private set; }

        public ObjectMetadata()
        {
            UserMetadata = new Dictionary<string, string>();
        }
    }

    public class StreamTransferProgressArgs : EventArgs
    {
        public long TransferredBytes { get; private set; }
        public long TotalBytes { get; private set; }

        public StreamTransferProgressArgs(long transferred, long total)
        {
            TransferredBytes = transferred;
            TotalBytes = total;
        }
    }

    public class PutObjectRequest
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
        public Stream Content { get; set; }
        public ObjectMetadata Metadata { get; set; }

        public event EventHandler<StreamTransferProgressArgs> StreamTransferProgress;

        public PutObjectRequest(string bucketName, string key, Stream content)
        {
            BucketName = bucketName;
            Key = key;
            Content = content;
            Metadata = new ObjectMetadata();
        }

        internal void OnStreamTransferProgress(object sender, StreamTransferProgressArgs args)
        {
            var handler = StreamTransferProgress;
            if (handler != null)
            {
                handler(sender, args);
            }
        }
    }

    public class PutObjectResult : GenericResult { }

    public class CopyObjectRequest
    {
        public string SourceBucketName { get; set; }
        public string SourceKey { get; set; }
        public string DestinationBucketName { get; set; }
        public string DestinationKey { get; set; }

        public CopyObjectRequest(string sourceBucketName, string sourceKey, string destinationBucketName, string destinationKey)
        {
            SourceBucketName = sourceBucketName;
            SourceKey = sourceKey;
            DestinationBucketName = destinationBucketName;
            DestinationKey = destinationKey;
        }
    }

    public class CopyObjectResult : GenericResult { }

    public class DeleteObjectsRequest
    {
        public string BucketName { get; private set; }
        public IList<string> Keys { get; private set; }

        public DeleteObjectsRequest(string bucketName, IList<string> keys)
        {
            BucketName = bucketName;
            Keys = keys;
        }
    }

    /// <summary>
    /// The SDK's ListObjectsRequest also has a Delimiter property, which this stub lacks, so
    /// listings here are flat.
    /// </summary>
    public class ListObjectsRequest
    {
        public string BucketName { get; set; }
        public string Prefix { get; set; }
        public string Marker { get; set; }
        public int? MaxKeys { get; set; }

        public ListObjectsRequest(string bucketName)
        {
            BucketName = bucketName;
        }
    }

    /// <summary>
    /// This stub holds only the key; the SDK's summary also gives the object's size, ETag and
    /// last-modified time.
    /// </summary>
    public class OssObjectSummary
    {
        public string Key { get; internal set; }
    }

    public class ObjectListing : GenericResult
    {
        private readonly List<OssObjectSummary> summaries = new List<OssObjectSummary>();

        public IEnumerable<OssObjectSummary> ObjectSummaries { get { return summaries; } }
        public string NextMarker { get; internal set; }
        public bool IsTruncated { get; internal set; }

        internal void AddObjectSummary(OssObjectSummary summary)
        {
            summaries.Add(summary);
        }
    }
}

namespace Aliyun.OSS.Model
{
    /// <summary>
    /// Base of the results; the local stand-in always answers OK.
    /// </summary>
    public abstract class GenericResult
    {
        public HttpStatusCode HttpStatusCode { get; internal set; } = HttpStatusCode.OK;
    }
}
