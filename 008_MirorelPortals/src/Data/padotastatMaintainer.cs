/*
 * Records OTA runs as documents in the padotastat collection. Add inserts a new record,
 * UpdateState moves an existing record to a new state using its ObjectId string, and Delete
 * removes a record by the same id.
 */
using System;
using System.Collections.Generic;
using Mirorel.NoSql;
using System.Linq.Expressions;
using MongoDB.Driver;
using MongoDB.Bson;
using MongoDB.Driver.Builders;

namespace Mirorel.Portals.Data
{
    public class padotastatMaintainer : MongoDataMaintainer<padotastat>
    {
        public padotastatMaintainer()
            : base("Diagnosis", "padotastat")
        {
        }

        public bool Add(padotastatModel data, bool ignoreNull = true)
        {
            // model, sno, stat and verto must all be non-empty, while verfrm, start and end may be
            // missing.
            if (data == null || String.IsNullOrEmpty(data.model) || String.IsNullOrEmpty(data.sno) || String.IsNullOrEmpty(data.stat) || String.IsNullOrEmpty(data.verto))
            {
                return false;
            }
            var result = this.Collection.Insert<padotastatModel>(data);
            return !result.HasLastErrorMessage;
        }

        public bool UpdateState(string docid,string stat)
        {
            if (string.IsNullOrEmpty(docid)||string.IsNullOrEmpty(stat))
            {
                return false;
            }
            // A docid that is not a valid ObjectId string makes ObjectId.Parse throw instead of
            // returning false.
            var query = MongoDB.Driver.Builders.Query.EQ("_id", MongoDB.Bson.ObjectId.Parse(docid));
			var update = Update.Set("stat", stat);
            // Any state other than DOING, such as OK or FAIL, also stamps end with the current
            // local time.
            if (stat!=padotastatModel.STAT_DOING)
            {
                update = update.Set("end",DateTime.Now);
            }
            var result = this.Collection.Update(query,update);
            return !result.HasLastErrorMessage;
        }

        public bool Delete(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            var query = MongoDB.Driver.Builders.Query.EQ("_id", MongoDB.Bson.ObjectId.Parse(id));
            var result = this.Collection.Remove(query);
            return !result.HasLastErrorMessage;
        }
    


    }
}
