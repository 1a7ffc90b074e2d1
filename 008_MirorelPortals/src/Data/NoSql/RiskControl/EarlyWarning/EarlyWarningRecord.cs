using System;
using MongoDB.Bson;

namespace Mirorel.Portals.Data.NoSql.RiskControl.EarlyWarning
{
    /// <summary>
    /// 预警提示
    /// </summary>
    public class EarlyWarningRecord : Mirorel.NoSql.IMongoModel
    {
        /// <summary>
        /// 预警控制种类-地图被设定围栏，包括离开位置和观察时间
        /// </summary>
        public const string TYPE_EARLY_WARNING_ADDRESS = "EarlyWarningAddress";
        /// <summary>
        /// 预警控制种类-故障码预警
        /// </summary>
        public const string TYPE_EARLY_WARNING_FAULT_CODE = "EarlyWarningFaultCode";
        /// <summary>
        /// 预警控制种类-配置安全算法
        /// </summary>
        public const string TYPE_EARLY_WARNING_SECURITY_ALGORITHM = "EarlyWarningSecurityAlgorithm";
        /// <summary>
        /// Id
        /// </summary>
        public ObjectId Id { get; set; }
        /// <summary>
        /// 设备编号
        /// </summary>
        public string SNo { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 是否需要提示
        /// </summary>
        public bool NeedNotification { get; set; }
        /// <summary>
        /// 是否已经提示
        /// </summary>
        public bool HaveNotification { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// 创建者用户名
        /// </summary>
        public string Creator { get; set; }
    }
}
