/*
 * Stores upgrade records in a MongoDB collection and finds, inserts, removes and replaces them.
 * Besides the id, a record is identified by five fields: SerialNo, PackageCode, LanguageCode,
 * OriginVersion and DestVersion. Lookups build an AND over these fields, and removal and
 * replacement OR that AND with the id. Inserts do no duplicate check. Removal treats
 * nothing-to-remove as success, while replacement removes, re-inserts with a cleared id, and fails
 * when nothing matched.
 */
using System;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Mirorel.NoSql;
using Mirorel.Enterprise;
using Mirorel.Portals.Data.SearchCondition;

namespace Mirorel.Portals.Data.NoSql
{
    public class PackageUpgradeRecordMaintainer : MongoDataMaintainer<PackageUpgradeRecord>
    {
        public PackageUpgradeRecordMaintainer()
            : base("Diagnosis", "PackageUpgradeRecord") { }

        public PackageUpgradeRecord[] Get(ObjectId[] ids)
        {
            // An empty or missing list yields null, not an empty array.
            if (ids == null || ids.Length == 0)
            {
                return null;
            }

            return Collection.Find(Query.In("_id", ids.ToBsonValueArray())).ToArray();
        }

        public PackageUpgradeRecord[] Get(PackageUpgradeRecordDto[] records)
        {
            if (records == null || records.Length == 0)
            {
                return null;
            }

            IMongoQuery query = null;

            foreach (PackageUpgradeRecordDto record in records)
            {
                // Each DTO contributes one AND of the five key fields, ORed across DTOs: for DTOs
                // r1 and r2 the filter is (r1's five fields) OR (r2's five fields).
                IMongoQuery q = Query.And(
                    Query.EQ("SerialNo", record.SerialNo),
                    Query.EQ("PackageCode", record.PackageCode),
                    Query.EQ("LanguageCode", record.LanguageCode),
                    Query.EQ("OriginVersion", record.OriginVersion),
                    Query.EQ("DestVersion", record.DestVersion));

                if (query == null)
                {
                    query = q;
                }
                else
                {
                    query = Query.Or(query, q);
                }
            }

            return Collection.Find(query).ToArray();
        }

        public bool Add(PackageUpgradeRecord data)
        {
            if (data == null)
            {
                return false;
            }

            // No existing record is looked up first, so repeated adds store repeated records.
            return !Collection.Insert(data).HasLastErrorMessage;
        }

        public bool Add(PackageUpgradeRecord[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }

            Collection.InsertBatch(data);

            return true;
        }

        public bool Remove(string id)
        {
            // An empty id, or one with no match, returns true because absence counts as success; a
            // malformed id makes ObjectId.Parse throw.
            if (string.IsNullOrEmpty(id))
            {
                return true;
            }

            var document = Query.EQ("_id", ObjectId.Parse(id));

            if (Collection.Count(document) == 0)
            {
                return true;
            }

            return !Collection.Remove(document).HasLastErrorMessage;
        }

        public bool Remove(PackageUpgradeRecord data)
        {
            if (data == null)
            {
                return true;
            }

            // Without an id, all five key fields are required; if any is empty the call does
            // nothing and returns true.
            if (data.Id == ObjectId.Empty)
            {
                if (string.IsNullOrEmpty(data.SerialNo) ||
                    string.IsNullOrEmpty(data.PackageCode) ||
                    string.IsNullOrEmpty(data.LanguageCode) ||
                    string.IsNullOrEmpty(data.OriginVersion) ||
                    string.IsNullOrEmpty(data.DestVersion))
                {
                    return true;
                }
            }

            // Every document matching either the id or the five-field key is removed, which can be
            // more than one.
            var document = Query.Or(Query.EQ("_id", data.Id),
                Query.And(Query.EQ("SerialNo", data.SerialNo),
                Query.EQ("PackageCode", data.PackageCode),
                Query.EQ("LanguageCode", data.LanguageCode),
                Query.EQ("OriginVersion", data.OriginVersion),
                Query.EQ("DestVersion", data.DestVersion)));

            if (Collection.Count(document) == 0)
            {
                return true;
            }

            return !Collection.Remove(document).HasLastErrorMessage;
        }

        public bool Update(ObjectId id, NameValueObject<object>[] pvs)
        {
            if (id == ObjectId.Empty || pvs == null || pvs.Length == 0)
            {
                return false;
            }

            var document = Query.EQ("_id", id);
            // The first pair seeds the $set builder and the rest are chained onto it; fields not
            // named are left untouched.
            var result = MongoDB.Driver.Builders.Update.Set(pvs[0].name, BsonValue.Create(pvs[0].value));

            if (pvs.Length > 1)
            {
                for (int i = 1; i < pvs.Length; i++)
                {
                    NameValueObject<object> nv = pvs[i];

                    result = result.Set(nv.name, BsonValue.Create(nv.value));
                }
            }

            return !Collection.Update(document, result).HasLastErrorMessage;
        }

        public bool Update(PackageUpgradeRecord data)
        {
            // A record needs either an id or all five key fields; otherwise the call returns
            // false.
            if (data == null || 
                (data.Id == ObjectId.Empty && (string.IsNullOrEmpty(data.SerialNo) ||
                string.IsNullOrEmpty(data.PackageCode) ||
                string.IsNullOrEmpty(data.LanguageCode) ||
                string.IsNullOrEmpty(data.OriginVersion) ||
                string.IsNullOrEmpty(data.DestVersion))))
            {
                return false;
            }

            var document = Query.Or(Query.EQ("_id", data.Id),
                Query.And(Query.EQ("SerialNo", data.SerialNo),
                Query.EQ("PackageCode", data.PackageCode),
                Query.EQ("LanguageCode", data.LanguageCode),
                Query.EQ("OriginVersion", data.OriginVersion),
                Query.EQ("DestVersion", data.DestVersion)));

            // Uses the same id-or-key filter as Remove, and every match is deleted before the
            // single re-insert, so several matching records collapse into one.
            var result = Collection.Remove(document);

            // No match, or an error, returns false without inserting.
            if (!result.HasLastErrorMessage && result.DocumentsAffected > 0)
            {
                // Clearing the id lets the driver assign a fresh one, so the re-inserted record's
                // id differs from the removed one.
                data.Id = ObjectId.Empty;

                return !Collection.Insert(data).HasLastErrorMessage;
            }

            return false;
        }
    }
}
