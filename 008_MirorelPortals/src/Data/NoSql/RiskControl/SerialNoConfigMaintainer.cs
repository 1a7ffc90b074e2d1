/*
 * Keeps limit configurations keyed by serial number in the collection opened with "RiskControl"
 * and "SerialNoConfig". Lookups go by Id or by SerialNo. Add refuses a SerialNo that is already
 * stored, and Update replaces the whole stored document by Id after checking that it exists.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.RiskControl
{
    public class SerialNoConfigMaintainer : Mirorel.NoSql.MongoDataMaintainer<SerialNoConfig>
    {
        public SerialNoConfigMaintainer() : base("RiskControl", "SerialNoConfig") { }
        public SerialNoConfig Get(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            var query = Query.EQ("_id", ObjectId.Parse(id));
            return this.Collection.Find(query).FirstOrDefault();
        }
        public SerialNoConfig GetBySerialNo(string serialNo)
        {
            if (string.IsNullOrEmpty(serialNo)) return null;

            var query = Query.EQ("SerialNo", serialNo);
            // If several documents share a SerialNo, the first one found is returned, and no order
            // is set.
            return this.Collection.Find(query).FirstOrDefault();
        }
        public bool Add(SerialNoConfig data)
        {
            if (data == null || string.IsNullOrEmpty(data.SerialNo)) return false;
            // Query.And with a single clause filters the same as that clause alone, and any match
            // blocks the insert.
            if (this.Collection.Find(Query.And(
                Query.EQ("SerialNo", data.SerialNo))).Count() > 0) return false;

            var result = this.Collection.Insert(data);
            return !result.HasLastErrorMessage;
        }
        public bool Remove(string id)
        {
            // An empty id is refused, while an unknown id counts as already removed and returns
            // true.
            if (string.IsNullOrEmpty(id)) return false;

            var collection = this.Collection;
            var query = Query.EQ("_id", ObjectId.Parse(id));
            if (collection.Count(query) == 0) return true;

            var result = collection.Remove(query);
            return !result.HasLastErrorMessage;
        }
        public bool Update(SerialNoConfig data)
        {
            if (data == null || (data.Id == ObjectId.Empty && string.IsNullOrEmpty(data.SerialNo))) return false;

            var collection = this.Collection;
            var query = Query.EQ("_id", data.Id);
            // Existence is checked by Id only. Save then overwrites every field, SerialNo
            // included, without the duplicate check that Add makes.
            if (collection.Count(query) == 0) return false;

            var result = collection.Save(data);
            return !result.HasLastErrorMessage;
        }
    }
}
