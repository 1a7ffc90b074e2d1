using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace Mirorel.Portals.Data.NoSql.RiskControl.EarlyWarning
{
    /// <summary>
    /// 预警位置点
    /// </summary>
    public class EarlyWarningPosition : Mirorel.NoSql.IMongoModel
    {
        /// <summary>
        /// Id
        /// </summary>
        public ObjectId Id { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 状态（启用、禁用）
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// 详细地址
        /// </summary>
        public string DetailAddress { get; set; }
        /// <summary>
        /// 经度
        /// </summary>
        public Decimal Longitude { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        public Decimal Latitude { get; set; }
        /// <summary>
        /// 直径范围
        /// </summary>
        public int DiameterRange { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remak { get; set; }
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
