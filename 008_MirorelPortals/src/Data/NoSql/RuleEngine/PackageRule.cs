/*
 * Defines package rules for the diagnosis rule engine and the maintainer that keeps them in the
 * Diagnosis.PackageRule collection. A rule has a Type, a Code unique within that Type, a Status,
 * an optional effect window, and two embedded arrays. Package ranges name a package Code, or a
 * code group, with a version rule; profile ranges name a serial number or a serial-number value
 * group. The range entries live inside the rule document. The maintainer adds single rules or
 * batches, resolves updates by Id or by Code and Type, and changes Status alone through
 * UpdateStatus.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.RuleEngine
{
    /// <summary>
    /// 诊断程序包策略
    /// </summary>
    public class PackageRule : IMongoModel
    {
        /// <summary>
        /// 诊断程序包
        /// </summary>
        public const string TYPE_DIAGNOSE_PACKAGE = "DiagnosePackageRule";

        /// <summary>
        /// 系统OTA程序包
        /// </summary>
        public const string TYPE_OS_OTA_PACKAGE = "OsOtaPackageRule";

        /// <summary>
        /// Holds ObjectId.Empty until the rule is stored. PackageRuleMaintainer.Update treats an
        /// empty Id as a request to look the rule up by Code and Type.
        /// </summary>
        public ObjectId Id { get; set; }

        /// <summary>
        /// 类型(DiagnosePackageRule,OsOtaPackageRule)
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 需求业务类型(ActiveUpdate,..)
        /// </summary>
        public string DemandBusinessType { get; set; }

        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 状态(Ready,Stop)
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 生效的程序包集合
        /// </summary>
        public PackageRulePackageRange[] PackageRulePackageRanges { get; set; }

        /// <summary>
        /// 生效的Profile集合
        /// </summary>
        public PackageRuleProfileRange[] PackageRuleProfileRanges { get; set; }

        /// <summary>
        /// 生效开始时间,时间为"yyyy-MM-dd HH:mm:ss"
        /// </summary>
        public DateTime? EffectStartTime { get; set; }

        /// <summary>
        /// 生效结束时间,时间为"yyyy-MM-dd HH:mm:ss"
        /// </summary>
        public DateTime? EffectEndTime { get; set; }

        /// <summary>
        /// The maintainer stores these audit fields as given and does not set or carry them over,
        /// unlike ControlConfigMaintainer.
        /// </summary>
        public DateTime CreationTime { get; set; }

        public string Creator { get; set; }

        public DateTime? LastModificationTime { get; set; }

        public string LastModifier { get; set; }
    }

    /// <summary>
    /// 策略中的程序包范围
    /// </summary>
    public class PackageRulePackageRange
    {
        /// <summary>
        /// 代码组
        /// </summary>
        public const string TYPE_GROUP = "CodeGroup";

        /// <summary>
        /// 代码
        /// </summary>
        public const string TYPE_CODE = "Code";

        /// <summary>
        /// Version字段的规则,可以拉取指定的版本
        /// </summary>
        public const string VERSION_RULE_CANPULLEDSPECIFIEDVERSION = "CanPulledSpecifiedVersion";

        /// <summary>
        /// Version字段的规则,升级到指定的版本
        /// </summary>
        public const string VERSION_RULE_UPGRADEUPTOSPECIFIEDVERSION = "UpgradeUpToSpecifiedVersion";

        /// <summary>
        /// 类型[CodeGroup（代码组）,Code（代码）],为Code时还需要指定Version和VersionRule字段
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 代码(Type为Code时表示诊断程序包或OsOta包的代码，Type为CodeGroup时表示值组代码)
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 程序包版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Version字段的规则,可选值(CanPulledSpecifiedVersion(可以拉取指定的版本),UpgradeUpToSpecifiedVersion,(升级到指定的版本))
        /// </summary>
        public string VersionRule { get; set; }
    }

    /// <summary>
    /// 策略中的适配器范围(产品)
    /// </summary>
    public class PackageRuleProfileRange
    {
        /// <summary>
        /// 序列号组
        /// </summary>
        public const string TYPE_SNO_VALUE_GROUP = "SNoValueGroup";

        /// <summary>
        /// 序列号
        /// </summary>
        public const string TYPE_SNO = "SNo";

        /// <summary>
        /// 类型["SNoValueGroup","SNo"]
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 值,当类型为SNo时,值是SNo的值,当类型为ValueGroup时,值为相应组的Code
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// 诊断程序包策略维护类
    /// </summary>
    public class PackageRuleMaintainer : MongoDataMaintainer<PackageRule>
    {
        /// <summary>
        /// Unlike the risk-control maintainers, this one works in the Diagnosis database.
        /// </summary>
        public PackageRuleMaintainer()
            : base("Diagnosis", "PackageRule") { }

        public PackageRule Get(string id)
        {
            if (id == null || id.Length == 0)
            {
                return null;
            }

            return Collection.Find(Query.EQ("_id", ObjectId.Parse(id))).FirstOrDefault();
        }

        /// <summary>
        /// Name, Code and Type are all required. The same Code can exist under both
        /// TYPE_DIAGNOSE_PACKAGE and TYPE_OS_OTA_PACKAGE, but a second rule with an existing Code
        /// and Type returns false.
        /// </summary>
        public bool Add(PackageRule data)
        {
             if (data == null || string.IsNullOrEmpty(data.Name) ||
                string.IsNullOrEmpty(data.Code) || string.IsNullOrEmpty(data.Type))
            {
                return false;
            }

            //验证Code是否重复
            if (Collection.Find(Query.And(Query.EQ("Code", data.Code), Query.EQ("Type", data.Type))).Count() > 0)
            {
                return false;
            }

            return !Collection.Insert(data).HasLastErrorMessage;
        }

        /// <summary>
        /// Treats the whole batch as one Type, taken from the first element. With
        /// DiagnosePackageRule rules coded R1 and R2, the whole batch is refused if any stored
        /// DiagnosePackageRule has Code R1 or R2. Otherwise true follows once InsertBatch returns.
        /// </summary>
        public bool Add(PackageRule[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }

            //验证Code是否重复
            List<string> dataCodes = new List<string>();
            foreach (var d in data)
            {
                dataCodes.Add(d.Code);
            }
            if (Collection.Find(Query.And(Query.EQ("Type", data.First().Type), Query.In("Code", MongoDBHelper.ToBsonValueArray(dataCodes.ToArray())))).Count() > 0)
            {
                return false;
            }

            Collection.InsertBatch(data);

            return true;
        }

        /// <summary>
        /// An empty or unknown id returns true.
        /// </summary>
        public bool Remove(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return true;
            }

            if (Collection.Count(Query.EQ("_id", ObjectId.Parse(id))) == 0)
            {
                return true;
            }

            return !Collection.Remove(Query.EQ("_id", ObjectId.Parse(id))).HasLastErrorMessage;
        }

        /// <summary>
        /// Needs an Id or a Code. With an empty Id the stored rule is found by Code and Type, and
        /// its Id is used so that Save replaces it.
        /// </summary>
        public bool Update(PackageRule data)
        {
            if (data == null || (data.Id == ObjectId.Empty && string.IsNullOrEmpty(data.Code)))
            {
                return false;
            }

            if (data.Id == ObjectId.Empty)
            {
                var existing = Collection.Find(Query.And(Query.EQ("Code", data.Code), Query.EQ("Type", BsonValue.Create(data.Type)))).FirstOrDefault();
                if (existing == null)
                {
                    return false;
                }
                data.Id = existing.Id;
            }

            // When the Id was resolved by Code above, this count is at least one. When the caller
            // gave an Id, the count passes if that Id is stored or if any rule of any Type has the
            // same Code, and Save then writes by data.Id.
            if (Collection.Count(Query.Or(Query.EQ("_id", data.Id), Query.EQ("Code", data.Code))) == 0)
            {
                return false;
            }

            return !Collection.Save(data).HasLastErrorMessage;
        }

        /// <summary>
        /// Changes only Status, for example to Ready or Stop, on a single document. A non-matching
        /// id still returns true because no error message is produced.
        /// </summary>
        public bool UpdateStatus(string id, string status)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(status))
            {
                return false;
            }

            IMongoQuery q = Query.EQ("_id", ObjectId.Parse(id));
            UpdateBuilder u = MongoDB.Driver.Builders.Update.Set("Status", status);

            return !Collection.Update(q, u).HasLastErrorMessage;
        }
    }
}
