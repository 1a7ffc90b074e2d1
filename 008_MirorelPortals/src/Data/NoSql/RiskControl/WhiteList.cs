using MongoDB.Bson;
using System;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.RiskControl
{
    /// <summary>
    /// 白名单
    /// </summary>
    public class WhiteList : IMongoModel
    {
        /// <summary>
        /// 设备白名单
        /// </summary>
        public const string TYPE_DEVICE = "Device";

        /// <summary>
        /// 地址位置白名单
        /// </summary>
        public const string TYPE_ADDRESS_POSITION = "AddressPosition";

        /// <summary>
        /// ID
        /// </summary>
        public ObjectId Id { get; set; }

        /// <summary>
        /// 白名单类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 白名单代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string Creator { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastModificationTime { get; set; }

        /// <summary>
        /// 最后修改人
        /// </summary>
        public string LastModifier { get; set; }
    }
}
