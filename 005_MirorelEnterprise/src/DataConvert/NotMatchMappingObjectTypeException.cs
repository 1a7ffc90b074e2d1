using System;

namespace Mirorel.Enterprise.DataConvert
{
    /// <summary>
    /// 没有找到匹配的类型异常
    /// </summary>
    public class NotMatchMappingObjectTypeException : Exception
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="message">异常错误信息</param>
        public NotMatchMappingObjectTypeException(string message)
            : base(message)
        {
        }
    }
}
