using System;
using MongoDB.Bson;
using Mirorel.NoSql;
using MongoDB.Bson.Serialization.Attributes;

namespace Mirorel.Portals.Data.NoSql.RiskControl.EarlyWarning
{
    /// <summary>
    /// 预警通知规则
    /// </summary>
    public class EarlyWarningNoticeRule : Mirorel.NoSql.IMongoModel
    {
        /// <summary>
        /// Id
        /// </summary>
        public ObjectId Id { get; set; }
        /// <summary>
        /// 序列号前缀
        /// </summary>
         public string SerialNoPrefix { get; set; }
         /// <summary>
         /// 备注
         /// </summary>
         public string Remark { get; set; }
         /// <summary>
         /// 接收人
         /// </summary>
         public string Receivers { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string Creator { get; set; }
        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime? LastModificationTime { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public string LastModifier { get; set; }
    }
}
