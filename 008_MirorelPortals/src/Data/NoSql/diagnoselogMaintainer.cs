/*
 * Reads and writes diagnose logs through the Collection of the MongoDataMaintainer base, which is
 * constructed with Diagnose and diagnoselog. Writes are keyed on rep_guid: AddOrUpdate upserts by
 * it and Remove deletes by it. The remaining methods are statistics: the total count, today's and
 * this month's counts by time, an hourly histogram for today, and a descending group count over
 * any field. The last two are aggregation pipelines whose result documents are converted into
 * groupnum rows.
 */
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql
{
    public class diagnoselogMaintainer : MongoDataMaintainer<diagnoselog>
    {
        public diagnoselogMaintainer()
            : base("Diagnose", "diagnoselog")
        {

        }

        /// <summary>
        /// With ignoreNull true, a null model value leaves the stored field untouched. With false,
        /// every listed field is written, and a missing value is stored as BSON null, which clears
        /// it. A null or empty rep_guid returns false because rep_guid is the upsert key.
        /// </summary>
        public bool AddOrUpdate(diagnoselogModel data, bool ignoreNull = true)
        {
            if (data == null || string.IsNullOrEmpty(data.rep_guid))
            {
                return false;
            }

            var tmpquery = Query.EQ("rep_guid", data.rep_guid);
            // Setting rep_guid again means the update is never empty, and an upserted document
            // carries its key.
            var tmpupdate = Update.Set("rep_guid", data.rep_guid);

            if (data.app_ver != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("app_ver", data.app_ver == null ? BsonNull.Value : BsonValue.Create(data.app_ver));
            if (data.att_file1 != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("att_file1", data.att_file1 == null ? BsonNull.Value : BsonValue.Create(data.att_file1));
            if (data.att_file2 != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("att_file2", data.att_file2 == null ? BsonNull.Value : BsonValue.Create(data.att_file2));
            if (data.att_file3 != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("att_file3", data.att_file3 == null ? BsonNull.Value : BsonValue.Create(data.att_file3));
            if (data.bill_order != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("bill_order", data.bill_order == null ? BsonNull.Value : BsonValue.Create(data.bill_order));
            if (data.category != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("category", data.category == null ? BsonNull.Value : BsonValue.Create(data.category));
            // content is marked BsonIgnore on the model, so this Set is what puts it in the stored
            // document. Reading back into diagnoselog skips the field as an extra element.
            if (data.content != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("content", data.content == null ? BsonNull.Value : BsonValue.Create(data.content));
            if (data.cust_addr != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("cust_addr", data.cust_addr == null ? BsonNull.Value : BsonValue.Create(data.cust_addr));
            if (data.cust_email != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("cust_email", data.cust_email == null ? BsonNull.Value : BsonValue.Create(data.cust_email));
            if (data.cust_name != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("cust_name", data.cust_name == null ? BsonNull.Value : BsonValue.Create(data.cust_name));
            if (data.cust_tel != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("cust_tel", data.cust_tel == null ? BsonNull.Value : BsonValue.Create(data.cust_tel));
            // Nullable value types are tested with HasValue, so a real 0, for example duration 0,
            // is stored as 0 rather than skipped.
            if (data.duration.HasValue || !ignoreNull)
                tmpupdate = tmpupdate.Set("duration", !data.duration.HasValue ? BsonNull.Value : BsonValue.Create(data.duration.Value));
            if (data.model != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("model", data.model == null ? BsonNull.Value : BsonValue.Create(data.model));
            if (data.pack_id != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("pack_id", data.pack_id == null ? BsonNull.Value : BsonValue.Create(data.pack_id));
            if (data.pack_ver != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("pack_ver", data.pack_ver == null ? BsonNull.Value : BsonValue.Create(data.pack_ver));
            if (data.packagename != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("packagename", data.packagename == null ? BsonNull.Value : BsonValue.Create(data.packagename));
            if (data.remarks != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("remarks", data.remarks == null ? BsonNull.Value : BsonValue.Create(data.remarks));
            if (data.reportId.HasValue || !ignoreNull)
                tmpupdate = tmpupdate.Set("reportId", !data.reportId.HasValue ? BsonNull.Value : BsonValue.Create(data.reportId.Value));
            if (data.sno != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("sno", data.sno == null ? BsonNull.Value : BsonValue.Create(data.sno));
            if (data.state != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("state", data.state == null ? BsonNull.Value : BsonValue.Create(data.state));
            if (data.time.HasValue || !ignoreNull)
                tmpupdate = tmpupdate.Set("time", !data.time.HasValue ? BsonNull.Value : BsonValue.Create(data.time.Value));
            if (data.trace_file != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("trace_file", data.trace_file == null ? BsonNull.Value : BsonValue.Create(data.trace_file));
            if (data.ui_ver != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("ui_ver", data.ui_ver == null ? BsonNull.Value : BsonValue.Create(data.ui_ver));
            if (data.vehicle != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("vehicle", data.vehicle == null ? BsonNull.Value : BsonValue.Create(data.vehicle));
            if (data.vin != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("vin", data.vin == null ? BsonNull.Value : BsonValue.Create(data.vin));
            if (data.md5 != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("md5", data.md5 == null ? BsonNull.Value : BsonValue.Create(data.md5));
            if (data.size.HasValue || !ignoreNull)
                tmpupdate = tmpupdate.Set("size", !data.size.HasValue ? BsonNull.Value : BsonValue.Create(data.size));
            if (data.diag_path != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("diag_path", data.diag_path == null ? BsonNull.Value : BsonValue.Create(data.diag_path));


            if (data.country != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("country", data.country == null ? BsonNull.Value : BsonValue.Create(data.country));

            if (data.province != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("province", data.province == null ? BsonNull.Value : BsonValue.Create(data.province));

            if (data.city != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("city", data.city == null ? BsonNull.Value : BsonValue.Create(data.city));

            if (data.district != null || !ignoreNull)
                tmpupdate = tmpupdate.Set("district", data.district == null ? BsonNull.Value : BsonValue.Create(data.district));

            if (data.vehSysId.HasValue || !ignoreNull)
                tmpupdate = tmpupdate.Set("vehSysId", !data.vehSysId.HasValue ? BsonNull.Value : BsonValue.Create(data.vehSysId.Value));

            // Upsert inserts a new document when no rep_guid matches. Otherwise the first match
            // receives the listed $set fields. Success means there is no last-error message.
            var result = Collection.Update(tmpquery, tmpupdate, new MongoUpdateOptions() { Flags = UpdateFlags.Upsert });
            return !result.HasLastErrorMessage;
        }

        public bool Remove(string rep_guid)
        {
            // Returns false without touching the collection when rep_guid is null or empty.
            if (string.IsNullOrEmpty(rep_guid))
            {
                return false;
            }

            var tmpquery = Query.EQ("rep_guid", rep_guid);

            // A remove with only a query deletes every document with this rep_guid, not just the
            // first one.
            var result = Collection.Remove(tmpquery);
            return !result.HasLastErrorMessage;
        }

        /// <summary>
        /// One $group output row: _id holds the group key and count holds the number of documents
        /// in that group. The property names match the pipeline output so that rows deserialize
        /// directly.
        /// </summary>
        public class groupnum<T>
        {
            public T _id { get; set; }
            public int? count { get; set; }
        }

        public List<groupnum<int?>> Get24hour()
        {
           
            // "Today" runs from local midnight to one millisecond before the next midnight. Both
            // bounds are converted to UTC text for $match; for example, local midnight on a UTC+8
            // machine becomes 16:00Z of the previous day.
            DateTime begin = System.DateTime.Now.Date;
            DateTime end = begin.AddDays(1).AddMilliseconds(-1);
            List<BsonDocument> pipe = new List<BsonDocument>();
            var d1 = BsonDocument.Parse("{ \"$match\": { \"time\": { \"$gte\":ISODate(\"" + begin.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ") + "\"), \"$lt\": ISODate(\"" + end.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ") + "\") } } }");
            pipe.Add(d1);
            // 28800000 ms (8 hours) is added before $hour takes the hour, so a log at 01:30Z falls
            // in hour 9. _id is dropped so that only hh reaches $group.
            var d2 = BsonDocument.Parse("{ \"$project\": { \"_id\": 0, \"hh\": { \"$hour\": { \"$add\":[ \"$time\", 28800000 ] } } } }");
            pipe.Add(d2);
            // Counts documents per hour value. Hours with no logs produce no row, and $group
            // returns its rows in no guaranteed order.
            var d3 = BsonDocument.Parse("{ \"$group\": { \"_id\": \"$hh\", \"count\": { \"$sum\": 1 } } }");
            pipe.Add(d3);
            AggregateArgs args = new AggregateArgs()
            {
                Pipeline = pipe
            };
            var result = Collection.Aggregate(args);

            List<groupnum<int?>> list = new List<groupnum<int?>>();
            foreach (var doc in result)
            {
                // Each result document is rendered to text, and HelperRoutines deserializes that
                // text into a groupnum row.
                list.Add(HelperRoutines.DeserializeFromBSON<groupnum<int?>>(doc.ToString()));
            }
            return list;
        }

        public long Count()
        {
            // Counts every document, with no filter.
            return Collection.Count();
        }

        public long GetDayCount()
        {
            DateTime begin = System.DateTime.Now.Date;
            // There is no upper bound, so any time from local midnight onward counts.
            IMongoQuery query = Query.GTE("time", begin);
            return Collection.Count(query);
        }

        public long GetMonthCount()
        {
            DateTime time = System.DateTime.Now;
            // The window is [first of this month, first of next month); AddMonths carries December
            // over into January of the following year.
            DateTime begin = new DateTime(time.Year, time.Month, 1);
            DateTime end = begin.AddMonths(1);
            IMongoQuery query = Query.And(new IMongoQuery[]{Query.GTE("time", begin),Query.LT("time",end)});
            return Collection.Count(query);
        }

        /// <summary>
        /// groupBy is a bare field name, and the $ is prepended here. Documents lacking the field
        /// group under a null _id. T must match the field's BSON type for rows to deserialize.
        /// Every group is returned, largest count first, because the pipeline has no $limit stage.
        /// </summary>
        public List<groupnum<T>> GetTop<T>(string groupBy)
        {
            List<BsonDocument> pipe = new List<BsonDocument>();
            var d1 = new BsonDocument("$group", new BsonDocument { { "_id", "$" + groupBy }, { "count", new BsonDocument("$sum", 1) } });
            pipe.Add(d1);
            var d2 = BsonDocument.Parse("{ \"$sort\": { \"count\":-1 } }");
            pipe.Add(d2);
            AggregateArgs args = new AggregateArgs()
            {
                Pipeline = pipe
            };
            var result = Collection.Aggregate(args);

            List<groupnum<T>> list = new List<groupnum<T>>();
            foreach (var doc in result)
            {
                list.Add(HelperRoutines.DeserializeFromBSON<groupnum<T>>(doc.ToString()));
            }
            return list;
        }
    }
}
