using System;
using System.Linq;

namespace Mirorel.Transfer.AliOss
{
    public class OssUri
    {
        public string Endpoint { get; set; }
        public string AccessKeyId { get; set; }
        public string AccessKeySecret { get; set; }
        public string BucketName { get; set; }
        public string OssKey { get; set; }

        public override string ToString()
        {
            return string.Format("{0}://{1}/{2}@{3}/{4}/{5}", "oss", this.Endpoint, this.AccessKeySecret, this.AccessKeyId, this.BucketName, this.OssKey);
        }

        public string ToDownloadUrl(bool https = false)
        {
            // Builds a virtual-host style link, bucket.endpoint/key, with the key inserted as is
            // and not encoded.
            return string.Format("{0}://{1}.{2}/{3}", https ? "https" : "http", this.BucketName, this.Endpoint, this.OssKey);
        }

        public static OssUri FromString(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return null;
            }

            var arr = uri.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

            // Fewer than five parts means the key is missing, so the string is rejected.
            if (arr.Length < 5)
            {
                return null;
            }

            OssUri obj = new OssUri();

            obj.Endpoint = arr[1];

            string[] aks = arr[2].Split('@');

            // A secret or id that itself contains "@" yields more than two parts, so the string is
            // rejected.
            if (aks.Length != 2)
            {
                return null;
            }

            obj.AccessKeyId = aks[1];
            obj.AccessKeySecret = aks[0];
            obj.BucketName = arr[3];
            // The remaining parts are joined back with "/", so the example key becomes "x/y.txt".
            obj.OssKey = string.Join("/", arr, 4, arr.Length - 4);

            return obj;
        }
    }
}
