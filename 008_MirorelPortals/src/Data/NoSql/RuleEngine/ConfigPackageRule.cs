/*
 * Describes a rule stored in MongoDB with a string Type, a Code, a Name and a Status, plus arrays
 * of config and package ranges and a delay. The class declares two constant values for Type, and
 * ConfigPackageRuleMaintainer refuses to add a rule whose Code and Type together are already
 * stored. Each range pairs a Code with a MathPatterns value, and a package range adds a CodeType
 * and a Version.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Mirorel.Portals.Data.NoSql.RuleEngine.Enum;
using Mirorel.Portals.Data.NoSql.RuleEngine.ValueObject;

namespace Mirorel.Portals.Data.NoSql.RuleEngine
{
    public class ConfigPackageRule : Mirorel.NoSql.IMongoModel
    {
        public ObjectId Id { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 标识
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 状态：有效，无效
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string Creator { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? LastModificationTime { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public string LastModifier { get; set; }

        public ConfigRange[] ConfigRanges { get; set; }

        public PackageRange[] PackageRanges { get; set; }

        /// <summary>
        /// Amount and unit of the delay; null unless set.
        /// </summary>
        public DelayInfo DelayInfo { get; set; }

        public class ConfigRange
        {
            public MathPatterns MathPatterns { get; set; }
            public string Code { get; set; }
      }
        public class PackageRange
        {
            /// <summary>
            /// CodeType says how Code is read, Code or Group, alongside the match pattern.
            /// </summary>
            public CodeType CodeType { get; set; }
            public MathPatterns MathPatterns { get; set; }
            public string Code { get; set; }
            public string Version { get; set; }
        }
        //延期升级
        public const string TYPE_DEFERRED_UPGRADE = "DeferredUpgrade";
        //禁止升级版本
        public const string TYPE_LIMIT_UPGRADE_VERSION = "LimitUpgradeVersion";
    }

}
