/*
 * Abstract base that holds the OssClient used by the bucket and object managers; Client can still
 * be replaced after construction.
 */
using Aliyun.OSS;

namespace Mirorel.Transfer.AliOss
{
    public abstract class OssManager
    {
        public OssClient Client { get; set; }

        protected OssManager() { }

        protected OssManager(OssClient client)
            : this()
        {
            Client = client;
        }
    }
}
