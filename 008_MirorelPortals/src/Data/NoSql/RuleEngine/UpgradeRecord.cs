/*
 * Defines an upgrade record, one attempt to move a device's package from VerFrom to VerTo, and its
 * maintainer for the Diagnosis.UpgradeRecord collection. Records are added singly with a duplicate
 * check or in batches without one, and are fetched and removed by ObjectId string. This maintainer
 * has no update method.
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
    /// 升级记录
    /// </summary>
    public class UpgradeRecord : IMongoModel
    {
        public ObjectId Id { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string SNo { get; set; }

        /// <summary>
        /// 类型[OsOtaPackageRule,DiagnosePackageRule]
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 诊断程序包(或Os ota程序包)
        /// </summary>
        public string PackageId { get; set; }

        /// <summary>
        /// 原始版本
        /// </summary>
        public string VerFrom { get; set; }

        /// <summary>
        /// 目标版本
        /// </summary>
        public string VerTo { get; set; }

        /// <summary>
        /// 升级开始时间
        /// </summary>
        public DateTime Start { get; set; }

        /// <summary>
        /// 升级是否成功
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// 升级结束时间
        /// </summary>
        public DateTime? Completed { get; set; }

        /// <summary>
        /// 错误码
        /// </summary>
        public int? ErrCode { get; set; }

        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrMessage { get; set; }

        public DateTime CreationTime { get; set; }

        public string Creator { get; set; }

        public DateTime? LastModificationTime { get; set; }

        public string LastModifier { get; set; }
    }

    /// <summary>
    /// 升级记录维护
    /// </summary>
    public class UpgradeRecordMaintainer : MongoDataMaintainer<UpgradeRecord>
    {
        public UpgradeRecordMaintainer()
            : base("Diagnosis", "UpgradeRecord") { }

        public UpgradeRecord Get(string id)
        {
            if (id == null || id.Length == 0)
            {
                return null;
            }

            return Collection.Find(Query.EQ("_id", ObjectId.Parse(id))).FirstOrDefault();
        }

        /// <summary>
        /// Only SNo is required. A record is a duplicate when SNo, Type, PackageId, VerTo and Start
        /// all match a stored one. A duplicate writes nothing but still returns true, so repeating
        /// the same report does no harm. For example, a second report for the same device, package
        /// and VerTo with the same Start is skipped, while one with a later Start is inserted.
        /// </summary>
        public bool Add(UpgradeRecord data)
        {
            if (data == null || string.IsNullOrEmpty(data.SNo))
            {
                return false;
            }

            //验证是否重复
            if (Collection.Find(Query.And(Query.EQ("SNo", data.SNo), Query.EQ("Type", data.Type),
                Query.EQ("PackageId", data.PackageId), Query.EQ("VerTo", data.VerTo), Query.EQ("Start", data.Start))).Count() > 0)
            {
                return true;
            }

            return !Collection.Insert(data).HasLastErrorMessage;
        }

        /// <summary>
        /// Unlike the single Add, no match against stored records is made; true comes back once
        /// InsertBatch returns.
        /// </summary>
        public bool Add(UpgradeRecord[] data)
        {
            if (data == null || data.Length == 0)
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
    }
}
