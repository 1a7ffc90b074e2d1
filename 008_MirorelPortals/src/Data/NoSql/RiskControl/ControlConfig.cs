/*
 * Defines the stored risk-control settings record, one per Type, where Type takes one of the five
 * TYPE_EARLY_WARNING_* constants. ControlConfigMaintainer reads it by Type and, on save, keeps the
 * Id, CreationTime and Creator of the stored copy. The limit, interval and receiver fields are
 * stored as given, with no checks here.
 */
using MongoDB.Bson;
using System;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.RiskControl
{
    /// <summary>
    /// 控制配置
    /// </summary>
    public class ControlConfig : IMongoModel
    {
        /// <summary>
        /// 预警地址
        /// </summary>
        public const string TYPE_EARLY_WARNING_ADDRESS = "EarlyWarningAddress";

        /// <summary>
        /// 预警故障码
        /// </summary>
        public const string TYPE_EARLY_WARNING_FAULT_CODE = "EarlyWarningFaultCode";

        /// <summary>
        /// 预警安全算法
        /// </summary>
        public const string TYPE_EARLY_WARNING_SECURITY_ALGORITHM = "EarlyWarningSecurityAlgorithm";

        /// <summary>
        /// 预警通知
        /// </summary>
        public const string TYPE_EARLY_WARNING_NOTIFICATION = "EarlyWarningNotification";

        /// <summary>
        /// 预警接口
        /// </summary>
        public const string TYPE_EARLY_WARNING_INTERFACE = "EarlyWarningInterface";

        public ObjectId Id { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 设备同地址访问次数
        /// </summary>
        public int DeviceSameAddressLimit { get; set; }

        /// <summary>
        /// 同型号设备访问次数(天)
        /// </summary>
        public int DeviceSameIDBrandVisitLimit { get; set; }

        /// <summary>
        /// 法规OBD故障码访问次数
        /// </summary>
        public int LawFaultCodeLimit { get; set; }

        /// <summary>
        /// 通知间隔时间(分钟)
        /// </summary>
        public decimal NotificationInterval { get; set; }

        /// <summary>
        /// 通知间隔次数
        /// </summary>
        public int NotificationIntervalCount { get; set; }

        /// <summary>
        /// 钉钉通知人Id(逗号分隔)
        /// </summary>
        public string NotificationDingtalkReceivers { get; set; }

        /// <summary>
        /// Nullable slots: an unset value is stored as null, which is distinct from zero.
        /// </summary>
        public int? Value1 { get; set; }

        public int? Value2 { get; set; }

        public int? Value3 { get; set; }

        public int? Value4 { get; set; }

        public int? Value5 { get; set; }

        /// <summary>
        /// On update, ControlConfigMaintainer.AddOrUpdate copies this from the stored document, so
        /// the caller's value is used only on first insert.
        /// </summary>
        public DateTime CreationTime { get; set; }

        public string Creator { get; set; }

        public DateTime? LastModificationTime { get; set; }

        public string LastModifier { get; set; }
    }
}
