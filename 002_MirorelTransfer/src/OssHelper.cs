/*
 * Reads a repository's storage settings from the "Mirorel.Dictionary" configuration section and
 * builds Aliyun OSS clients from them. These clients delete objects, move objects out of a "temp/"
 * prefix, and produce signed parameters for a form upload. Each call reads the configuration again
 * and builds a fresh client, so nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using Mirorel.Transfer.AliOss;
using Aliyun.OSS;
using Mirorel.Enterprise.Dictionary;

namespace Mirorel.Transfer
{
    /// <summary>
    /// Reads storage settings from the Mirorel.Dictionary config section and builds storage clients
    /// from them.
    /// </summary>
    public class OssHelper
    {
        /// <summary>
        /// Values a form post needs: the access key id, the raw policy text, its Base64 form and
        /// its signature.
        /// </summary>
        public class OssDirectParam {
            public string OSSAccessKeyId { get; set; }
            public string policyText { get; set; }
            public string policy { get; set; }
            public string signature { get; set; }
        }

        /// <summary>
        /// If the section is absent, the cast yields null and the next line throws
        /// NullReferenceException.
        /// </summary>
        public static OssUri GetOssUri(string repoName)
        {
            DictionarySection section =  ConfigurationManager.GetSection("Mirorel.Dictionary") as DictionarySection;
            DictionaryConfigElement e = section.Dictionaries[repoName];
            return new OssUri
            {
                AccessKeyId = e.Items["AccessKeyId"].Value,
                AccessKeySecret = e.Items["AccessKeySecret"].Value,
                Endpoint = e.Items["Endpoint"].Value,
                BucketName = e.Items["BucketName"].Value
            };
        }

        public static OssDirectParam GetOssDirectParam(string repoName)
        {
            OssUri e = GetOssUri(repoName);
            // Only the key pair comes from configuration; the configured endpoint and bucket are
            // not used for the policy.
            return GetOssDirectParam(e.AccessKeyId, e.AccessKeySecret);
        }

        public static OssClient GetOssClient(string repoName)
        {
            var oss = GetOssUri(repoName);
            return OssClientBuilder.Build(oss);
        }

        public static bool Deletes(string repoName, List<string> keys)
        {
            var oss = GetOssUri(repoName);
            var client = OssClientBuilder.Build(oss);
            return OssObjectManager.Deletes(client, oss.BucketName, keys, true);
        }

        /// <summary>
        /// Example: "temp/a/b.jpg" is renamed to "a/b.jpg", and the new key is returned. If the key
        /// has no prefix or the rename fails, the original key is returned unchanged.
        /// </summary>
        public static string LeaveTempState(string repoName, string key)
        {
            var oss = GetOssUri(repoName);
            var client = OssClientBuilder.Build(oss);
            // The prefix match ignores case, so "TEMP/x" also qualifies; the fixed length of 5
            // strips exactly that prefix.
            if (key.StartsWith("temp/", StringComparison.CurrentCultureIgnoreCase))
            {
                string newKey = key.Substring(5);
                if (OssObjectManager.ReKey(client, oss.BucketName, key, newKey, true))
                {
                    return newKey;
                }
            }
            return key;
        }

        public static OssDirectParam GetOssDirectParam(string accessKeyId, string accessKeySecret)
        {
            // This client only generates the policy text and sends no requests here.
            OssClient client = new OssClient("http://oss-cn-shenzhen.aliyuncs.com", accessKeyId, accessKeySecret);
            PolicyConditions conds = new PolicyConditions();
            // Accepts uploads from 0 to 1,048,576,000 bytes, which is 1000 × 1,048,576.
            conds.AddConditionItem("content-length-range", 0, 1048576000);
            // The policy expires one hour after the local current time.
            string policyText = client.GeneratePostPolicy(DateTime.Now.AddHours(1), conds);                
            string policy = Convert.ToBase64String(Encoding.UTF8.GetBytes(policyText));
            System.Security.Cryptography.HMACSHA1 hash = new System.Security.Cryptography.HMACSHA1(Encoding.UTF8.GetBytes(accessKeySecret));
            // The signature is the Base64 of an HMAC-SHA1 computed over the Base64 policy and
            // keyed with the secret's UTF-8 bytes.
            string signature = Convert.ToBase64String(hash.ComputeHash(Encoding.UTF8.GetBytes(policy)));
            hash.Dispose();
            return new OssDirectParam { OSSAccessKeyId = accessKeyId, policyText = policyText, policy = policy, signature = signature };
        }

    }
}
