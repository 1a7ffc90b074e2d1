using System;
using MongoDB.Bson;

namespace Mirorel.Portals.Data.NoSql.RiskControl.EarlyWarning
{
    /// <summary>
    /// 设备远程锁车/解锁记录
    /// </summary>
    public class DeviceOperationRecord : Mirorel.NoSql.IMongoModel
    {
        /// <summary>
        /// 类型 - 锁车
        /// </summary>
        public const string Type_LOCK = "Lock";
        /// <summary>
        /// 类型 - 解锁
        /// </summary>
        public const string Type_UNLOCK = "Unlock";
        /// <summary>
        /// Id
        /// </summary>
        public ObjectId Id { get; set; }
        /// <summary>
        /// 设备编号
        /// </summary>
        public string SNo { get; set; }
        /// <summary>
        /// 类型(锁车/解锁)
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 原因
        /// </summary>
        public string Cause { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 用户提示信息
        /// </summary>
        public string UserPromptMessage { get; set; }
        /// <summary>
        /// 是否已送达
        /// </summary>
        public bool IsSend { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// 创建者用户名
        /// </summary>
        public string Creator { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastModificationTime { get; set; }
        /// <summary>
        /// 最后修改者用户名
        /// </summary>
        public string LastModifier { get; set; }
    }
}
