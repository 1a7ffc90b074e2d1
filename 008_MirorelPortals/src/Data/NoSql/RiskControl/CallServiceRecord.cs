using MongoDB.Bson;
using System;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.RiskControl
{
    /// <summary>
    /// Log of a public service call, one document per call; it has no modification fields because
    /// entries are only added or removed.
    /// </summary>
    public class CallServiceRecord : IMongoModel
    {
        public ObjectId Id { get; set; }

        /// <summary>
        /// 调用的服务名称
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// 调用的方法名称
        /// </summary>
        public string Invoke { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNo { get; set; }

        /// <summary>
        /// 调用内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 调用的内容类型
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// 调用时间
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// 调用IP
        /// </summary>
        public string Ip { get; set; }

        /// <summary>
        /// 调用用户
        /// </summary>
        public string Creator { get; set; }
    }
}
