/*
 * Manages SpecialFaultCode documents keyed by ObjectId: lookup, insert with a required Type,
 * delete that succeeds when nothing matches, and full-document replace of existing entries.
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
    /// 特殊故障码提示数据维护操作类
    /// </summary>
    public class SpecialFaultCodeMaintainer : MongoDataMaintainer<SpecialFaultCode>
    {
        public SpecialFaultCodeMaintainer()
            : base("RiskControl", "SpecialFaultCode")
        { }

        /// <summary>
        /// 根据id获取对应的数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SpecialFaultCode Get(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // A malformed id string makes ObjectId.Parse throw rather than return null; null comes
            // back only for an empty id or when no document matches.
            return Collection.Find(Query.EQ("_id", ObjectId.Parse(id))).FirstOrDefault();
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Add(SpecialFaultCode data)
        {
            // Type must be set; an empty Id is filled in by the driver when the document is
            // inserted.
            if (data == null || string.IsNullOrEmpty(data.Type))
            {
                return false;
            }
            return Collection.Insert<SpecialFaultCode>(data).HasLastErrorMessage == false;
        }

        /// <summary>
        /// 根据id 删除对应数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Remove(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            // Two round trips: a count first, so a missing id returns true, and then the remove.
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
        public bool Update(SpecialFaultCode data)
        {
            // A record passes this check when it has either an Id or a Type; only the count below
            // confirms that the Id exists.
            if (data == null || (data.Id == ObjectId.Empty && string.IsNullOrEmpty(data.Type)))
            {
                return false;
            }
            if (Collection.Count(Query.EQ("_id", data.Id)) == 0)
            {
                return false;
            }
            // Save writes the full document, so unset fields such as LastModifier overwrite their
            // stored values.
            return Collection.Save<SpecialFaultCode>(data).HasLastErrorMessage == false;
        }
    }
}
