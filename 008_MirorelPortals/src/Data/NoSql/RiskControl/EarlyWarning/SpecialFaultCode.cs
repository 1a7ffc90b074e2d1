using System;
using MongoDB.Bson;

namespace Mirorel.Portals.Data.NoSql.RiskControl.EarlyWarning
{
    /// <summary>
    /// 特殊故障码（需要提示用户，到店核实）
    /// </summary>
    public class SpecialFaultCode : Mirorel.NoSql.IMongoModel
    {
        /// <summary>
        /// 控制种类 - 特殊故障码
        /// </summary>
        public const string TYPE_DTC = "DTC";
        /// <summary>
        /// 控制种类 - 车辆识别代号
        /// </summary>
        public const string TYPE_VIN = "VIN";
        /// <summary>
        /// Id
        /// </summary>
        public ObjectId Id { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 模块 Id
        /// </summary>
        public string ModuleId { get; set; }
        /// <summary>
        /// 车型品牌
        /// </summary>
        public string Brand { get; set; }
        /// <summary>
        /// 故障码 样如：P0010 或者 O0110.2 等
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// 创建者
        /// </summary>
        public string Creator { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastModificationTime { get; set; }
        /// <summary>
        /// 最后修改者
        /// </summary>
        public string LastModifier { get; set; }
    }
}
