/*
 * Picks an uploader type from the lowercased scheme before the first "://" in a URL. An empty URL,
 * one without "://", or an unknown scheme gives null.
 */
using System;
using Mirorel.Transfer;

namespace Mirorel.Transfer
{
    public class TransporterBuilder
    {
        public static IUploader CreateUploader(string url)
        {
            if (string.IsNullOrEmpty(url) || url.IndexOf("://") < 0)
            {
                return null;
            }

            string scheme = url.Split(new string[] { "://" }, StringSplitOptions.RemoveEmptyEntries)[0].ToLower();

            switch (scheme)
            {
                case "http":
                case "https":
                    return new HttpUploader();
                case "sock":
                    return new RawUploader();
                case "oss":
                    return new OssUploader();
                case "demo":
                    return new DemoUploader();
                default:
                    return null;
            }
        }
    }
}
