/*
 * Keeps one counter document per model and day in the padotaperday collection. AddOrUpdate sets
 * counts directly. IncreaseOkNum, IncreaseFailNum and IncreaseRequestNum add to oknum, fnum or
 * reqnum in today's document, creating it on first use. The first two share IncreaseNum, while the
 * request counter repeats the same steps on its own field.
 */
using System;
using Mirorel.NoSql;
using System.Linq.Expressions;
using MongoDB.Driver;
using MongoDB.Bson;
using MongoDB.Driver.Builders;

namespace Mirorel.Portals.Data
{
    public class padotaperdayMaintainer : MongoDataMaintainer<padotaperday>
    {
        public padotaperdayMaintainer()
            : base("Diagnosis", "padotaperday")
        {
        }
		
        /// <summary>
        /// Upserts by model and day, the key the counters use. reqnum is never written here.
        /// </summary>
        public bool AddOrUpdate(padotaperdayModel data, bool ignoreNull = true)
        {
            if (data == null || String.IsNullOrEmpty(data.model))
            {
                return false;
            }

			var col = this.Collection;
			var query = Query.And(Query.EQ("model", data.model), Query.EQ("day", data.day));
			var update = Update.Set("model", data.model);
			// With ignoreNull true, a null day, fnum or oknum leaves the stored field untouched;
			// with false, nulls are written.
			if (data.day != null || !ignoreNull) update = update.Set("day", data.day == null ? BsonNull.Value : BsonValue.Create( data.day));
			if (data.fnum != null || !ignoreNull) update = update.Set("fnum", data.fnum == null ? BsonNull.Value : BsonValue.Create( data.fnum));
			if (data.oknum != null || !ignoreNull) update = update.Set("oknum", data.oknum == null ? BsonNull.Value : BsonValue.Create( data.oknum));
			var result = col.Update( query , update, new MongoUpdateOptions() { Flags = UpdateFlags.Upsert });
            return !result.HasLastErrorMessage;
        }
		
        public bool IncreaseOkNum(string model,int num)
        {
            return this.IncreaseNum(model,num,true);
        }
        public bool IncreaseFailNum(string model, int num)
        {
            return this.IncreaseNum(model, num,false);
        }
		public bool IncreaseRequestNum(string model, int num)
		{
			if (String.IsNullOrEmpty(model))
			{
				return false;
			}
			// Today's key is the local date at midnight, so counts move to a new document when the
			// local date changes.
			var now = DateTime.Now.Date;
			var query = Query.And(Query.EQ("model", model),Query.EQ("day",now));
			var update = Update.Inc("reqnum", num);
			// Setting model and day gives an upserted document its key fields, and $inc starts a
			// missing counter from zero.
			update = update.Set("model", model).Set("day", now);
			var done = this.Collection.Update(query, update, new MongoUpdateOptions() { Flags = UpdateFlags.Upsert });
			return !done.HasLastErrorMessage;
		}
        private bool IncreaseNum(string model, int num, bool isok)
        {
            if (String.IsNullOrEmpty(model))
            {
                return false;
            }
			var now = DateTime.Now.Date;
			var query = Query.And(Query.EQ("model", model),Query.EQ("day",now));
			// Two IncreaseOkNum("X", 1) calls on one day leave oknum at 2 in a single document; a
			// negative num lowers the count.
			var update = Update.Inc(isok?"oknum":"fnum", num);
			update = update.Set("model", model).Set("day", now);
			var done = this.Collection.Update(query, update, new MongoUpdateOptions() { Flags = UpdateFlags.Upsert });
			return !done.HasLastErrorMessage;
			
		}
    
    }
}
