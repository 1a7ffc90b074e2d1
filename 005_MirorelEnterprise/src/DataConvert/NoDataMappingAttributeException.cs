using System;

namespace Mirorel.Enterprise.DataConvert
{
    /// <summary>
    /// 序列化时没有设置的数据契约映射信息
    /// </summary>
    public class NoDataMappingAttributeException : Exception
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="message">异常错误信息</param>
        public NoDataMappingAttributeException(string message)
            : base(message)
        {
        }
    }
}
