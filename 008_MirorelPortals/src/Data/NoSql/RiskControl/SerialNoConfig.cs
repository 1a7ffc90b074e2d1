/*
 * Holds limits for one serial number in MongoDB: alert and block counts for the Bpic and CodeFile
 * checks, plus a remark and audit fields. SerialNoConfigMaintainer finds a config by Id or
 * SerialNo and refuses to add a second config with a SerialNo that is already stored.
 */
using System;
using Mirorel.NoSql;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;


namespace Mirorel.Portals.Data.NoSql.RiskControl
{
    public class SerialNoConfig : Mirorel.NoSql.IMongoModel
    {
        public ObjectId Id { get; set; }
        /// <summary>
        /// 低版本预警次数（建议）
        /// </summary>
        public int BpicAlertCount { get; set; }

        /// <summary>
        /// 低版本封顶次数
        /// </summary>
        public int BpicBlockCount { get; set; }

        /// <summary>
        /// 软件包预警次数（干涉）
        /// </summary>
        public int CodeFileAlertCount { get; set; }

        /// <summary>
        /// 软件包封顶次数
        /// </summary>
        public int CodeFileBlockCount { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNo { get; set; }
        public string Remark { get; set; }
        public DateTime CreationTime { get; set; }
        public string Creator { get; set; }
        public DateTime? LastModificationTime { get; set; }
        public string LastModifier { get; set; }
    }
}
