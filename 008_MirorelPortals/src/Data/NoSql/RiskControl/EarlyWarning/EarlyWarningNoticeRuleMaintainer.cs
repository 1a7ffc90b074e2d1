/*
 * Reads, lists, adds, removes and replaces early-warning notice rules in the collection opened
 * with "RiskControl" and "EarlyWarningNoticeRule". Add needs only a SerialNoPrefix and does not
 * look for an existing rule with the same prefix. Update replaces the whole stored rule by its Id.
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
    public class EarlyWarningNoticeRuleMaintainer : Mirorel.NoSql.MongoDataMaintainer<EarlyWarningNoticeRule>
    {
        public EarlyWarningNoticeRuleMaintainer() : base("RiskControl", "EarlyWarningNoticeRule") { }
        public EarlyWarningNoticeRule Get(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            var query = Query.EQ("_id", ObjectId.Parse(id));
            return this.Collection.Find(query).FirstOrDefault();
        }
        public List<EarlyWarningNoticeRule> GetAll() {
            // Loads every rule into memory, with no filter or paging.
            return Collection.FindAll().ToList();
        }
        public bool Add(EarlyWarningNoticeRule data)
        {
            if (data == null || string.IsNullOrEmpty(data.SerialNoPrefix)) return false;

            var result = this.Collection.Insert(data);
            return !result.HasLastErrorMessage;
        }
        public bool Remove(string id)
        {
            // An empty id returns false here, but an unknown id still returns true.
            if (string.IsNullOrEmpty(id)) return false;

            var collection = this.Collection;
            var query = Query.EQ("_id", ObjectId.Parse(id));
            if (collection.Count(query) == 0) return true;

            var result = collection.Remove(query);
            return !result.HasLastErrorMessage;
        }
        public bool Update(EarlyWarningNoticeRule data)
        {
            if (data == null || (data.Id == ObjectId.Empty && string.IsNullOrEmpty(data.SerialNoPrefix))) return false;

            var collection = this.Collection;
            var query = Query.EQ("_id", data.Id);
            // The lookup is by Id alone, so a rule with an empty Id and a prefix passes the guard
            // above but normally returns false here.
            if (collection.Count(query) == 0) return false;

            // Save writes the whole object, so fields left unset on data overwrite stored values
            // such as CreationTime.
            var result = collection.Save(data);
            return !result.HasLastErrorMessage;
        }
    }
}
