/*
 * Creates a storage bucket through the client inherited from OssManager, and returns false instead
 * of rethrowing when the call throws.
 */
using System;
using Aliyun.OSS;

namespace Mirorel.Transfer.AliOss
{
    public class OssBucketManager : OssManager
    {
        public OssBucketManager(OssClient client) : base(client) { }
        public bool AddBucket(string bucketName)
        {
            try
            {
                this.Client.CreateBucket(bucketName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


    }
}
