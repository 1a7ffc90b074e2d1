/*
 * Stores early-warning positions in RiskControl.EarlyWarningPosition, and Add keeps each Code
 * unique. Positions are fetched and removed by their ObjectId string, replaced whole by Update, or
 * have only Status changed by UpdateStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Mirorel.NoSql;
using Mirorel.Portals.Data.NoSql.RiskControl.EarlyWarning;

namespace Mirorel.Portals.Data.NoSql.RiskControl.EarlyWarning
{
    /// <summary>
    /// 预警位置维护类
    /// </summary>
    public class EarlyWarningPositionMaintainer : MongoDataMaintainer<EarlyWarningPosition>
    {
        public EarlyWarningPositionMaintainer()
            : base("RiskControl", "EarlyWarningPosition") { }

        public EarlyWarningPosition Get(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            return Collection.Find(Query.EQ("_id", ObjectId.Parse(id))).FirstOrDefault();
        }

        /// <summary>
        /// Returns false both when Code is missing and when a stored position already uses that
        /// Code.
        /// </summary>
        public bool Add(EarlyWarningPosition data)
        {
            if (data == null || string.IsNullOrEmpty(data.Code))
            {
                return false;
            }

            //验证Code是否重复
            if (Collection.Find(Query.EQ("Code", data.Code)).Count() > 0)
            {
                return false;
            }

            return !Collection.Insert(data).HasLastErrorMessage;
        }

        public bool Remove(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            if (Collection.Count(Query.EQ("_id", ObjectId.Parse(id))) == 0)
            {
                return true;
            }

            return !Collection.Remove(Query.EQ("_id", ObjectId.Parse(id))).HasLastErrorMessage;
        }

        /// <summary>
        /// Replaces the whole document by Id and returns false when no document has that Id. Code
        /// is not used to find the target.
        /// </summary>
        public bool Update(EarlyWarningPosition data)
        {
            if (data == null || (data.Id == ObjectId.Empty && string.IsNullOrEmpty(data.Code)))
            {
                return false;
            }

            if (Collection.Count(Query.EQ("_id", data.Id)) == 0)
            {
                return false;
            }

            return !Collection.Save(data).HasLastErrorMessage;
        }

        /// <summary>
        /// Sets only Status, leaving LastModificationTime untouched. Without UpdateFlags.Multi, at
        /// most one document changes. The result shows whether the write reported an error, not
        /// whether the id matched a document.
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
