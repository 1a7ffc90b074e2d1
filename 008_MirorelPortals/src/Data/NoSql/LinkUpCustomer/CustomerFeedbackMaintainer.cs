/*
 * Reads, inserts and marks as handled customer feedback documents through the base maintainer's
 * Collection, opened with "Diagnose" and "CustomerFeedback". Each write reports success as the
 * absence of an error message on the driver's result.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Linq;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.LinkUpCustomer
{
    public class CustomerFeedbackMaintainer : Mirorel.NoSql.MongoDataMaintainer<CustomerFeedback>
    {
        public CustomerFeedbackMaintainer() : base("Diagnose", "CustomerFeedback") { }

        public CustomerFeedback Get(string id)
        {
            if (id == null || id.Length == 0) return null;

            // ObjectId.Parse throws on text that is not a valid ObjectId, so only a null or empty
            // id returns null quietly.
            var query = Query.EQ("_id", ObjectId.Parse(id));

            return this.Collection.Find(query).FirstOrDefault();
        }

        public bool Add(CustomerFeedback data)
        {
            var result = Collection.Insert(data);
            return !result.HasLastErrorMessage;
        }
        /// <summary>
        /// 处理反馈
        /// </summary>
        /// <param name="id"></param>
        /// <param name="operMan"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool Oper(string id, string operMan, int state)
        {
            if (string.IsNullOrEmpty(id)) return false;

            var query = Query.EQ("_id", ObjectId.Parse(id));
            var udb = Update.Set("state", state)
                .Set("operMan", operMan)
                .Set("operTime", DateTime.Now.ToLocalTime());

            // Only the three handling fields are set. An id with no stored document still returns
            // true, because the matched count is not checked.
            var result = Collection.Update(query, udb);
            return !result.HasLastErrorMessage;
        }
    }
}
