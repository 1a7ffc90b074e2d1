/*
 * Reads, inserts, deletes and replaces EarlyWarningRecord documents by their ObjectId, using the
 * Collection from MongoDataMaintainer.
 */
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.RiskControl.EarlyWarning
{
    /// <summary>
    /// 预警提示数据维护操作类
    /// </summary>
    public class EarlyWarningRecordMaintainer : MongoDataMaintainer<EarlyWarningRecord>
    {
        public EarlyWarningRecordMaintainer()
            : base("RiskControl", "EarlyWarningRecord")
        { }

        /// <summary>
        /// 根据Bson.ObjectId获取对应的数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public EarlyWarningRecord Get(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // ObjectId.Parse throws on text that is not a valid 24-digit hex id; a valid id with
            // no document gives null.
            return Collection.Find(Query.EQ("_id", ObjectId.Parse(id))).FirstOrDefault();
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Add(EarlyWarningRecord data)
        {
            if (data == null || string.IsNullOrEmpty(data.Type))
            {
                return false;
            }
            return Collection.Insert<EarlyWarningRecord>(data).HasLastErrorMessage == false;
        }

        /// <summary>
        /// 根据Bson.ObjectId 删除对应数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Remove(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            // An id with no document counts as success, so removing twice returns true both times;
            // the id is parsed once for the count and again for the remove.
            if (Collection.Count(Query.EQ("_id", ObjectId.Parse(id))) == 0)
            {
                return true;
            }
            return Collection.Remove(Query.EQ("_id", ObjectId.Parse(id))).HasLastErrorMessage == false;
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Update(EarlyWarningRecord data)
        {
            // Rejects only when both Id and Type are empty; a record with an empty Id but a Type
            // gets past here and then depends on the count below.
            if (data == null || (data.Id == ObjectId.Empty && string.IsNullOrEmpty(data.Type)))
            {
                return false;
            }
            if (Collection.Count(Query.EQ("_id", data.Id)) == 0)
            {
                return false;
            }
            // Save replaces the whole stored document with data, so every field must be filled,
            // not just the changed ones; the count above keeps Save from inserting a new document.
            return Collection.Save<EarlyWarningRecord>(data).HasLastErrorMessage == false;
        }
    }
}
