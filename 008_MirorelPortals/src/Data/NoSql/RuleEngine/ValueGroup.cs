/*
 * Defines value groups, named lists of strings that package rules reference by Code, and the
 * maintainer for the Diagnosis.ValueGroup collection. A group's Type says what its values are:
 * serial numbers, diagnosis package codes or OS OTA package codes. Code is unique within a Type.
 * The maintainer adds groups singly or in batches, removes them by id, and updates them by Id or
 * by Code and Type.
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
    /// 值分组
    /// </summary>
    public class ValueGroup : IMongoModel
    {
        /// <summary>
        /// 产品(SNo)
        /// </summary>
        public const string TYPE_PRODUCT = "SNo";

        /// <summary>
        /// 诊断程序包
        /// </summary>
        public const string TYPE_DIAGNOSE_PACKAGE = "DiagnosePackage";

        /// <summary>
        /// 系统OTA程序包
        /// </summary>
        public const string TYPE_OS_OTA_PACKAGE = "OsOtaPackage";

        public ObjectId Id { get; set; }

        /// <summary>
        /// 类型["SNo","DiagnosePackage","OsOtaPackage"]
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 分组值,包含着字符串Value
        /// </summary>
        public GroupValue[] GroupValues { get; set; }

        public DateTime CreationTime { get; set; }

        public string Creator { get; set; }

        public DateTime? LastModificationTime { get; set; }

        public string LastModifier { get; set; }
    }

    /// <summary>
    /// Each value is wrapped in its own object, so GroupValues is stored as an array of
    /// subdocuments with a Value field rather than as an array of plain strings.
    /// </summary>
    public class GroupValue
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// 值组维护类
    /// </summary>
    public class ValueGroupMaintainer : MongoDataMaintainer<ValueGroup>
    {
        public ValueGroupMaintainer()
            : base("Diagnosis", "ValueGroup") { }

        public ValueGroup Get(string id)
        {
            if (id == null || id.Length == 0)
            {
                return null;
            }

            return Collection.Find(Query.EQ("_id", ObjectId.Parse(id))).FirstOrDefault();
        }

        /// <summary>
        /// Name and Code are required but Type is not, unlike PackageRuleMaintainer.Add. The
        /// duplicate check still pairs the Code with whatever Type was given.
        /// </summary>
        public bool Add(ValueGroup data)
        {
            if (data == null || string.IsNullOrEmpty(data.Name) ||
                string.IsNullOrEmpty(data.Code))
            {
                return false;
            }

            //验证Code是否重复
            if (Collection.Find(Query.And(Query.EQ("Code", data.Code), Query.EQ("Type", BsonValue.Create(data.Type)))).Count() > 0)
            {
                return false;
            }

            return !Collection.Insert(data).HasLastErrorMessage;
        }

        /// <summary>
        /// Every group in the batch is checked against the Type of the first one. A batch of SNo
        /// groups G1 and G2 is refused whole if any stored SNo group has Code G1 or G2.
        /// </summary>
        public bool Add(ValueGroup[] data)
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
            if (Collection.Find(Query.And(Query.EQ("Type", BsonValue.Create(data.First().Type)), Query.In("Code", MongoDBHelper.ToBsonValueArray(dataCodes.ToArray())))).Count() > 0)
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
        /// Needs an Id or a Code. With an empty Id the stored group is found by Code and Type, and
        /// its Id is used so that Save replaces it.
        /// </summary>
        public bool Update(ValueGroup data)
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

            // Code can only be null here when an Id was given, and then the match is by Id alone.
            // Otherwise the count passes if the Id is stored or if any group of any Type has the
            // same Code.
            if (Collection.Count(data.Code == null ? Query.EQ("_id", data.Id) : Query.Or(Query.EQ("_id", data.Id), Query.EQ("Code", data.Code))) == 0)
            {
                return false;
            }

            return !Collection.Save(data).HasLastErrorMessage;
        }
    }
}
