using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Aliyun.OSS;
using Mirorel.Transfer;
using Mirorel.Transfer.AliOss;
using Xunit;

namespace Mirorel.Tests.Transfer
{
    public class OssHelperTests
    {
        /// <summary>
        /// The repository name that OssHelper looks up its settings by; the tests expect bucket
        /// transfer-repo and key id test-id from it.
        /// </summary>
        private const string Repo = "TransferTestRepo";

        [Fact]
        public void OssUri_parses_prints_and_rejects_short_uris()
        {
            // After the endpoint, the path holds the key secret and the key id joined by @, secret
            // first, then the bucket, then the object key, which keeps its own slashes.
            var uri = OssUri.FromString("oss://oss-cn-shanghai.aliyuncs.com/secret@kid/bkt/a/b.txt");
            Assert.Equal("oss-cn-shanghai.aliyuncs.com", uri.Endpoint);
            Assert.Equal("kid", uri.AccessKeyId);
            Assert.Equal("secret", uri.AccessKeySecret);
            Assert.Equal("bkt", uri.BucketName);
            Assert.Equal("a/b.txt", uri.OssKey);
            Assert.Equal("oss://oss-cn-shanghai.aliyuncs.com/secret@kid/bkt/a/b.txt", uri.ToString());
            Assert.Equal("https://bkt.oss-cn-shanghai.aliyuncs.com/a/b.txt", uri.ToDownloadUrl(true));
            // A URI with no object key after the bucket gives null rather than an exception.
            Assert.Null(OssUri.FromString("oss://oss-cn-shanghai.aliyuncs.com/secret@kid/bkt"));
        }

        [Fact]
        public void OssHelper_uses_the_dictionary_section_to_move_delete_and_sign()
        {
            // Its folder is unused here; the call matters because it sets OssClient.LocalRoot,
            // where the client below stores objects.
            TransferTestPaths.NewFolder();
            var uri = OssHelper.GetOssUri(Repo);
            Assert.Equal("transfer-repo", uri.BucketName);
            Assert.Equal("test-id", uri.AccessKeyId);
            var client = OssHelper.GetOssClient(Repo);
            // The bucket is created before the puts because a put to a missing bucket fails, as
            // the nobucket queue item shows.
            client.CreateBucket("transfer-repo");
            foreach (var key in new[] { "temp/doc.pdf", "temp/doc.pdf/p1.png", "temp/doc.pdf/p2.png" })
            {
                client.PutObject(new PutObjectRequest("transfer-repo", key, new MemoryStream(Encoding.UTF8.GetBytes(key))));
            }

            // LeaveTempState strips the temp/ prefix and returns the new key, moving the objects
            // under temp/doc.pdf/ along with it.
            Assert.Equal("doc.pdf", OssHelper.LeaveTempState(Repo, "temp/doc.pdf"));
            Assert.True(client.DoesObjectExist("transfer-repo", "doc.pdf/p2.png"));
            Assert.False(client.DoesObjectExist("transfer-repo", "temp/doc.pdf/p1.png"));
            // A key with no object is returned unchanged and nothing is moved.
            Assert.Equal("temp/none.pdf", OssHelper.LeaveTempState(Repo, "temp/none.pdf"));

            // Deleting doc.pdf also removes the objects under doc.pdf/, as the p1.png check shows.
            Assert.True(OssHelper.Deletes(Repo, new List<string> { "doc.pdf" }));
            Assert.False(client.DoesObjectExist("transfer-repo", "doc.pdf"));
            Assert.False(client.DoesObjectExist("transfer-repo", "doc.pdf/p1.png"));

            // The policy is the Base64 of policyText and caps uploads at 1048576000 bytes (1000
            // MiB). The signature is the Base64 HMAC-SHA1 of that Base64 policy, keyed with the
            // repository's secret.
            var p = OssHelper.GetOssDirectParam(Repo);
            Assert.Equal("test-id", p.OSSAccessKeyId);
            Assert.Contains("[\"content-length-range\",0,1048576000]", p.policyText);
            Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes(p.policyText)), p.policy);
            using (var hash = new HMACSHA1(Encoding.UTF8.GetBytes("test-secret")))
            {
                Assert.Equal(Convert.ToBase64String(hash.ComputeHash(Encoding.UTF8.GetBytes(p.policy))), p.signature);
            }
        }

        [Fact]
        public void OssObjectManager_statics_and_AddBucket()
        {
            string dir = TransferTestPaths.NewFolder();
            string local = Path.Combine(dir, "a.txt");
            File.WriteAllText(local, "hello");
            var client = OssClientBuilder.Build("oss-cn-shanghai.aliyuncs.com", "kid", "secret");

            Assert.True(new OssBucketManager(client).AddBucket("objs"));
            Assert.True(OssObjectManager.Add(client, local, "objs", "a.txt", null));
            Assert.True(OssObjectManager.Add(client, local, "objs", "b.txt", new NameValueCollection { { "owner", "x" } }));
            // Add to a missing bucket returns false rather than throwing.
            Assert.False(OssObjectManager.Add(client, local, "no-such-bucket", "a.txt", null));

            // ReKey moves the content, so the file at c.txt holds hello and a.txt is gone. A
            // second ReKey from the now-missing a.txt returns false.
            Assert.True(OssObjectManager.ReKey(client, "objs", "a.txt", "c.txt"));
            Assert.Equal("hello", File.ReadAllText(OssClient.GetObjectPath("objs", "c.txt")));
            Assert.False(client.DoesObjectExist("objs", "a.txt"));
            Assert.False(OssObjectManager.ReKey(client, "objs", "a.txt", "d.txt"));

            Assert.True(OssObjectManager.Delete(client, "objs", "c.txt"));
            Assert.True(OssObjectManager.Deletes(client, "objs", new List<string> { "b.txt" }, false));
            Assert.False(client.DoesObjectExist("objs", "b.txt"));
            Assert.False(client.DoesObjectExist("objs", "c.txt"));

            // children move only with isReKeyChild, and only the old prefix of their key changes
            foreach (var key in new[] { "d", "d/d.txt", "m", "m/m.txt" })
            {
                client.PutObject(new PutObjectRequest("objs", key, new MemoryStream(Encoding.UTF8.GetBytes(key))));
            }
            // With false as the last argument, only d itself moves and d/d.txt stays. With the
            // default, m/m.txt becomes n/m.txt.
            Assert.True(OssObjectManager.ReKey(client, "objs", "d", "e", false));
            Assert.True(client.DoesObjectExist("objs", "d/d.txt"));
            Assert.True(OssObjectManager.ReKey(client, "objs", "m", "n"));
            Assert.True(client.DoesObjectExist("objs", "n/m.txt"));

            // a folder of more than 1000 objects is deleted in batches of at most 1000 keys
            for (int i = 0; i < 1001; i++)
            {
                client.PutObject(new PutObjectRequest("objs", "big/" + i, new MemoryStream(new byte[1])));
            }
            // 1001 objects need two batches, 1000 keys and then 1, so a missing big/1000 shows the
            // key past the first thousand was also deleted.
            Assert.True(OssObjectManager.Deletes(client, "objs", new List<string> { "big" }));
            Assert.False(client.DoesObjectExist("objs", "big/1000"));
        }
    }
}
