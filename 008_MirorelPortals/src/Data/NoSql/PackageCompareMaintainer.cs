/*
 * Reads and writes package-comparison entries in a MongoDB collection through the inherited
 * Collection, using the driver's Query and Update builders. Lookups match on id, on Name, on
 * package code with culture, or on a five-field key per search input. Name acts as the natural
 * key: inserts refuse names already stored, and one update replaces entries by Name. Replacing is
 * done as remove-then-insert rather than in place, and Update(PackageCompareData) clears the id
 * first so the replacement gets a new one. Removal reports success when there is nothing to
 * remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Mirorel.NoSql;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.Portals.Data.SearchCondition;

namespace Mirorel.Portals.Data.NoSql
{
    public class PackageCompareMaintainer : MongoDataMaintainer<PackageCompareData>
    {
        public PackageCompareMaintainer()
            : base("Diagnosis", "PackageCompareData")
        {

        }

        public PackageCompareData[] Get(ObjectId[] ids)
        {
            // An empty or missing id list yields null, unlike the name lookup below, which yields
            // an empty array, so callers see two different "nothing" results.
            if (ids == null || ids.Length == 0)
            {
                return null;
            }

            // Query.In builds an $in over the ids; ids with no stored entry are simply absent from
            // the result.
            return Collection.Find(Query.In("_id", ids.ToBsonValueArray())).ToArray();
        }

        public PackageCompareData[] Get(string[] names)
        {
            if (names == null || names.Length == 0)
            {
                return new PackageCompareData[0];
            }

            return Collection.Find(Query.In("Name", names.ToBsonValueArray())).ToArray();
        }

        public PackageCompareData[] Get(string[] packageCodes, string lang)
        {
            // Each filter is optional: the package-code filter exists only for a non-empty array,
            // and the culture filter only for a non-empty lang.
            IMongoQuery query1 = null;
            IMongoQuery query2 = null;

            if (packageCodes != null && packageCodes.Length > 0)
            {
                query1 = Query.In("PackageCode", packageCodes.ToBsonValueArray());
            }

            if (!string.IsNullOrEmpty(lang))
            {
                query2 = Query.EQ("Culture", lang);
            }

            // With neither filter the whole collection is returned.
            if (query1 == null && query2 == null)
            {
                return Collection.FindAll().ToArray();
            }
            else if (query1 == null && query2 != null)
            {
                return Collection.Find(query2).ToArray();
            }
            else if (query1 != null && query2 == null)
            {
                return Collection.Find(query1).ToArray();
            }

            // Both filters present: packageCodes {"A","B"} with lang "en" gives Culture = "en" AND
            // PackageCode in [A, B].
            return Collection.Find(Query.And(query2, query1)).ToArray();
        }

        public PackageCompareData Get(string name)
        {
            // Returns null when no entry has this name; if several share it, the first one the
            // server returns is used.
            return Collection.Find(Query.EQ("Name", name)).FirstOrDefault();
        }

        public bool Add(PackageCompareData data)
        {
            if (data == null || string.IsNullOrEmpty(data.Name))
            {
                return false;
            }

            var document = Collection.Find(Query.EQ("Name", data.Name));

            // Name must be unique, so an existing entry with this name makes the call return false
            // without inserting.
            if (document.Count() > 0)
            {
                return false;
            }

            // Success means the insert reported no error message.
            return !Collection.Insert(data).HasLastErrorMessage;
        }

        public bool Add(PackageCompareData[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }

            // Every incoming name is gathered so that a single $in query can test them all at
            // once.
            List<string> names = new List<string>();

            foreach (var v in data)
            {
                names.Add(v.Name);
            }

            // If even one name is already stored, none of the batch is inserted: names {"a","b"}
            // with "b" present return false and leave "a" out too.
            if (Collection.Find(Query.In("Name", names.ToArray().ToBsonValueArray())).Count() > 0)
            {
                return false;
            }

            // The batch result is not inspected, so true here means the batch call returned
            // without throwing.
            Collection.InsertBatch(data);

            return true;
        }

        public bool Remove(string id)
        {
            // An empty id, like an id with no stored entry, counts as already removed and returns
            // true.
            if (string.IsNullOrEmpty(id))
            {
                return true;
            }

            // ObjectId.Parse throws for a string that is not a valid ObjectId, so a malformed id
            // surfaces as an exception rather than false.
            var document = Query.EQ("_id", ObjectId.Parse(id));

            if (Collection.Count(document) == 0)
            {
                return true;
            }

            return !Collection.Remove(document).HasLastErrorMessage;
        }

        public bool RemoveByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return true;
            }

            var document = Query.EQ("Name", name);

            if (Collection.Count(document) == 0)
            {
                return true;
            }

            return !Collection.Remove(document).HasLastErrorMessage;
        }

        public bool Update(ObjectId id, NameValueObject<object>[] pvs)
        {
            // The empty id and an empty change list are both rejected.
            if (id == ObjectId.Empty || pvs == null || pvs.Length == 0)
            {
                return false;
            }

            var document = Query.EQ("_id", id);
            // The first pair seeds the $set builder and the loop chains the rest, so pairs
            // {Status, 2} and {Remark, "x"} become one $set of both fields; fields not named stay
            // untouched.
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

        public bool UpdateByName(PackageCompareData data)
        {
            if (data == null || string.IsNullOrEmpty(data.Name))
            {
                return false;
            }

            var document = Query.EQ("Name", data.Name);

            // Every entry with this name is removed first. Removing nothing is not an error, so a
            // name not yet stored is simply inserted, and the call acts as an upsert by name.
            if (Collection.Remove(document).HasLastErrorMessage)
            {
                return false;
            }

            // data keeps whatever Id it carries into the insert.
            return !Collection.Insert(data).HasLastErrorMessage;
        }

        public bool Update(PackageCompareData data)
        {
            if (data == null || (data.Id == ObjectId.Empty && string.IsNullOrEmpty(data.Name)))
            {
                return false;
            }

            // Matches on the id when one is set, otherwise on the name, so one call removes one
            // entry and a missing name is never queried.
            var document = data.Id != ObjectId.Empty ? Query.EQ("_id", data.Id) : Query.EQ("Name", data.Name);
            var result = Collection.Remove(document);

            // Only a removal that reported no error and deleted at least one document leads to the
            // insert. No match returns false, so unlike UpdateByName this never creates a new
            // entry.
            if (!result.HasLastErrorMessage && result.DocumentsAffected > 0)
            {
                // Clearing the id lets the driver assign a new one on insert, so the replacement
                // does not keep the removed entry's id.
                data.Id = ObjectId.Empty;

                return !Collection.Insert(data).HasLastErrorMessage;
            }

            return false;
        }

        [Obsolete]
        public PackageCompareData[] Get(PackageProfile profile, PackageCompareCondition condition)
        {
            // A null profile, or a condition that already names package codes, is passed to the
            // base query unchanged.
            if (profile == null)
            {
                return base.Get(condition);
            }
            else if (condition.PackageCode != null)
            {
                return base.Get(condition);
            }

            // A package rule of type IGN adds no filter; any other type turns its expression into
            // the PackageCode field condition.
            if (profile.Packages != null && profile.Packages.Cond != ConditionType.IGN)
            {
                condition.PackageCode = new FieldCondition<string>();
                condition.PackageCode.Field = "PackageCode";
                condition.PackageCode.Values = profile.Packages.Expr;

                // EQ maps to Equals, IN to InArray, both NOT and NIN to NotInArray, and any other
                // type to None.
                switch (profile.Packages.Cond)
                {
                    case ConditionType.EQ:
                        condition.PackageCode.ComparePattern = ComparePatterns.Equals;
                        break;
                    case ConditionType.IN:
                        condition.PackageCode.ComparePattern = ComparePatterns.InArray;
                        break;
                    case ConditionType.NOT:
                    case ConditionType.NIN:
                        condition.PackageCode.ComparePattern = ComparePatterns.NotInArray;
                        break;
                    default:
                        condition.PackageCode.ComparePattern = ComparePatterns.None;
                        break;
                }
            }

            var result = base.Get(condition);

            // This point is reached only when the caller's PackageCode was null, so resetting it
            // restores the condition object as it was passed in.
            condition.PackageCode = null;

            return result;
        }

        public PackageCompareData[] Get(PackageCompareInputDto[] searchInputs)
        {
            if (searchInputs == null || searchInputs.Length == 0)
            {
                // No inputs yields null rather than an empty array.
                return null;
            }

            IMongoQuery query = null;

            foreach (var v in searchInputs)
            {
                // Each input contributes an AND of its five fields, and the inputs are ORed
                // together, so two inputs give (all five of the first) OR (all five of the
                // second).
                IMongoQuery query1 = Query.And(
                    Query.EQ("PackageCode", v.PackageCode),
                    Query.EQ("Culture", v.Culture),
                    Query.EQ("OriginVersion", v.OriginVersion),
                    Query.EQ("DestVersion", v.DestVersion),
                    Query.EQ("EnableFlag", v.EnableFlag));

                if (query == null)
                {
                    query = query1;
                }
                else
                {
                    query = Query.Or(query, query1);
                }
            }

            return Collection.Find(query).ToArray();
        }
    }
}
