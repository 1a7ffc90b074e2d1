/*
 * Builds OssClient instances from an endpoint and a key pair, given either directly or from a
 * parsed OssUri, whose three fields are passed on to the string overload.
 */
using Aliyun.OSS;

namespace Mirorel.Transfer.AliOss
{
    public class OssClientBuilder
    {
        public static OssClient Build(OssUri ossUri)
        {
            return Build(ossUri.Endpoint, ossUri.AccessKeyId, ossUri.AccessKeySecret);
        }

        public static OssClient Build(string endpoint, string secretId, string seretKey)
        {
            return new OssClient(endpoint, secretId, seretKey);
        }

        public static OssClient BuildForRepo()
        {
            return new OssClient("oss-cn-shanghai.aliyuncs.com", "YOUR_ACCESS_KEY_ID", "YOUR_ACCESS_KEY_SECRET");
        }
    }
}
