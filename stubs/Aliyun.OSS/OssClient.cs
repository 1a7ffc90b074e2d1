// Stand-in for the Aliyun OSS SDK (Aliyun.OSS.OssClient) and the OSS service it talks to.
// Objects are kept as files: <LocalRoot>/<bucket>/<key escaped with Uri.EscapeDataString>.
// LocalRoot comes from appSettings "Aliyun.OSS.LocalRoot" (default: <temp>/Aliyun.OSS) and may be set in code.
// Endpoint and credentials are accepted and not checked. Only the members Mirorel.Transfer calls are here.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using Aliyun.OSS.Common;
using Aliyun.OSS.Model;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private static string localRoot;

        /// <summary>
        /// Folder that holds one sub-folder per bucket.
        /// </summary>
        public static string LocalRoot
        {
            get
            {
                if (localRoot == null)
                {
                    localRoot = ConfigurationManager.AppSettings["Aliyun.OSS.LocalRoot"];
                    if (string.IsNullOrEmpty(localRoot))
                    {
                        localRoot = Path.Combine(Path.GetTempPath(), "Aliyun.OSS");
                    }
                }
                return localRoot;
            }
            set { localRoot = value; }
        }

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
        }

        /// <summary>
        /// Path of the file that holds the object.
        /// </summary>
        public static string GetObjectPath(string bucketName, string key)
        {
            return Path.Combine(LocalRoot, bucketName, Uri.EscapeDataString(key));
        }

        private static string BucketPath(string bucketName)
        {
            string path = Path.Combine(LocalRoot, bucketName);
            if (!Directory.Exists(path))
            {
                throw new OssException("NoSuchBucket", "The specified bucket does not exist: " + bucketName);
            }
            return path;
        }

        public void CreateBucket(string bucketName)
        {
            Directory.CreateDirectory(Path.Combine(LocalRoot, bucketName));
        }

        /// <summary>
        /// Reads the request stream from its position for the length it had at the start, no further; StreamTransferProgress is raised
        /// after each block and, the last time, with TransferredBytes equal to TotalBytes.
        /// </summary>
        public PutObjectResult PutObject(PutObjectRequest request)
        {
            BucketPath(request.BucketName);
            Stream content = request.Content;
            long total = content.Length - content.Position;
            long transferred = 0;
            byte[] buffer = new byte[64 * 1024];
            using (var fs = new FileStream(GetObjectPath(request.BucketName, request.Key), FileMode.Create, FileAccess.Write))
            {
                int n;
                while (transferred < total && (n = content.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fs.Write(buffer, 0, n);
                    transferred += n;
                    request.OnStreamTransferProgress(this, new StreamTransferProgressArgs(transferred, total));
                }
            }
            if (transferred == 0)
            {
                request.OnStreamTransferProgress(this, new StreamTransferProgressArgs(0, total));
            }
            return new PutObjectResult();
        }

        public PutObjectResult PutObject(string bucketName, string key, string fileToUpload)
        {
            return PutObject(bucketName, key, fileToUpload, null);
        }

        public PutObjectResult PutObject(string bucketName, string key, string fileToUpload, ObjectMetadata metadata)
        {
            BucketPath(bucketName);
            File.Copy(fileToUpload, GetObjectPath(bucketName, key), true);
            return new PutObjectResult();
        }

        /// <summary>
        /// Deleting a missing object succeeds, as on OSS.
        /// </summary>
        public void DeleteObject(string bucketName, string key)
        {
            BucketPath(bucketName);
            File.Delete(GetObjectPath(bucketName, key));
        }

        /// <summary>
        /// As on OSS, one request takes at most 1000 keys.
        /// </summary>
        public void DeleteObjects(DeleteObjectsRequest request)
        {
            if (request.Keys.Count > 1000)
            {
                throw new OssException("MalformedXML", "A delete request takes at most 1000 keys.");
            }
            foreach (var key in request.Keys)
            {
                DeleteObject(request.BucketName, key);
            }
        }

        public bool DoesObjectExist(string bucketName, string key)
        {
            BucketPath(bucketName);
            return File.Exists(GetObjectPath(bucketName, key));
        }

        public CopyObjectResult CopyObject(CopyObjectRequest request)
        {
            BucketPath(request.SourceBucketName);
            BucketPath(request.DestinationBucketName);
            string src = GetObjectPath(request.SourceBucketName, request.SourceKey);
            if (!File.Exists(src))
            {
                throw new OssException("NoSuchKey", "The specified key does not exist: " + request.SourceKey);
            }
            File.Copy(src, GetObjectPath(request.DestinationBucketName, request.DestinationKey), true);
            return new CopyObjectResult();
        }

        /// <summary>
        /// Keys in ordinal order, those after Marker that start with Prefix, at most MaxKeys (100 when unset).
        /// </summary>
        public ObjectListing ListObjects(ListObjectsRequest request)
        {
            string path = BucketPath(request.BucketName);
            string prefix = request.Prefix ?? "";
            string marker = request.Marker ?? "";
            int max = request.MaxKeys ?? 100;
            var keys = Directory.GetFiles(path)
                .Select(f => Uri.UnescapeDataString(Path.GetFileName(f)))
                .Where(k => k.StartsWith(prefix, StringComparison.Ordinal) && string.CompareOrdinal(k, marker) > 0)
                .OrderBy(k => k, StringComparer.Ordinal)
                .ToList();
            var listing = new ObjectListing();
            listing.IsTruncated = keys.Count > max;
            foreach (var k in keys.Take(max))
            {
                listing.AddObjectSummary(new OssObjectSummary { Key = k });
            }
            listing.NextMarker = listing.IsTruncated ? keys[max - 1] : null;
            return listing;
        }

        /// <summary>
        /// The policy JSON of an OSS post upload: expiration in UTC ISO 8601 and the conditions.
        /// </summary>
        public string GeneratePostPolicy(DateTime expiration, PolicyConditions conds)
        {
            return string.Format("{{\"expiration\":\"{0}\",\"conditions\":[{1}]}}",
                expiration.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"), conds.Jsonize());
        }
    }
}
