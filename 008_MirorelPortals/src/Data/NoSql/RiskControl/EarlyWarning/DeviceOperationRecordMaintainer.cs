/*
 * Keeps device operation records in RiskControl.DeviceOperationRecord. Single records are fetched,
 * inserted or removed by id, and UpdateIsSend marks all of one device's pending records as sent in
 * a single update.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.RiskControl.EarlyWarning
{
    public class DeviceOperationRecordMaintainer : MongoDataMaintainer<DeviceOperationRecord>
    {
        public DeviceOperationRecordMaintainer()
            : base("RiskControl", "DeviceOperationRecord") { }

        public DeviceOperationRecord Get(string id)
        {
            if (id == null || id.Length == 0)
            {
                return null;
            }

            return Collection.Find(Query.EQ("_id", ObjectId.Parse(id))).FirstOrDefault();
        }

        /// <summary>
        /// A record without a Type is refused before anything is written.
        /// </summary>
        public bool Add(DeviceOperationRecord data)
        {
            if (data == null || string.IsNullOrEmpty(data.Type))
            {
                return false;
            }

            return !Collection.Insert(data).HasLastErrorMessage;
        }

        /// <summary>
        /// Unlike the call record maintainers, an empty id returns false here, while an id with no
        /// document still returns true.
        /// </summary>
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

        public bool UpdateIsSend(string sno)
        {
            IMongoQuery q = Query.And(Query.EQ("SNo", sno), Query.EQ("IsSend", false));
            // Only records with this SNo whose IsSend is false change; each gets IsSend true and
            // the local DateTime.Now. Records already sent keep their earlier
            // LastModificationTime.
            UpdateBuilder u = Update.Set("IsSend", true).Set("LastModificationTime", DateTime.Now);
            
            return !Collection.Update(q, u, UpdateFlags.Multi).HasLastErrorMessage;
        }
    }
}
