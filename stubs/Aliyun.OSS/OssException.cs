// Stand-in for Aliyun.OSS.Common.OssException of the Aliyun OSS SDK: the error the OSS service answers with.
using System;

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public string ErrorCode { get; private set; }

        public OssException(string errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
