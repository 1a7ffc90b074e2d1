/*
 * Maintains Category documents in the MongoDB collection reached through the base class's
 * Collection, with name as the lookup key. Add and Update query for the name before writing, while
 * the value methods change the string array in place with $addToSet, $pull, $pullAll or a
 * whole-array set. Every write reports success as the absence of a last-error message in the
 * driver's result.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System.Collections.Generic;
using Mirorel.NoSql;

namespace Mirorel.Portals.NoSql
{
    public class CategoryMaintainer : Mirorel.NoSql.MongoDataMaintainer<Category>
    {
        public CategoryMaintainer()
            : base("Diagnosis", "Categories")
        { }

        public bool Add(Category data)
        {
            // Both name and Group are required; missing either returns false with no database
            // call.
            if (data == null || string.IsNullOrEmpty(data.name) || string.IsNullOrEmpty(data.Group))
                return false;

            var col = this.Collection;

            // An existing document with this name makes Add return false instead of inserting a
            // duplicate.
            if (col.Find(Query.EQ("name", data.name)).Count() > 0)
                return false;

            var result = col.Insert(data);
            return !result.HasLastErrorMessage;
        }

        public bool Update(Category data)
        {
            if (data == null || string.IsNullOrEmpty(data.name) || string.IsNullOrEmpty(data.Group))
                return false;

            var col = this.Collection;

            var q = Query.EQ("name", data.name);
            if (col.Find(q).Count() == 0)
                return false;
            // The $set rewrites value, Group and name; name equals the match key, so it stays the
            // same.
            var u = MongoDB.Driver.Builders.Update.Set("value", data.value.ToBsonValue()).
                            Set("Group", data.Group).
                            Set("name", data.name);
            var result = col.Update(q, u);

            return !result.HasLastErrorMessage;
        }

        public bool Add(Category[] data)
        {
            if (data == null || data.Length == 0)
                return false;
            var lst = new List<string>();
            foreach (var d in data)
            {
                lst.Add(d.name);
            }
            // One stored match among all the names rejects the whole batch; repeats inside data
            // itself are not checked.
            var count = Collection.Find(Query.In("name", lst.ToArray().ToBsonValueArray())).Count();
            if (count > 0)
                return false;
            // The batch write result is not inspected, so true follows once InsertBatch returns.
            Collection.InsertBatch(data); 
            return true;
        }

        public bool Remove(string name)
        {
            // An empty name or a name with no document counts as already removed and returns true.
            if (string.IsNullOrEmpty(name))
                return true;
            var col = this.Collection;
            var q = Query.EQ("name", name);
            if (col.Count(q) == 0L)
                return true;
            var result = col.Remove(q);

            return !result.HasLastErrorMessage;
        }

        public bool AddValue(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            // $addToSet appends value only if it is absent; a name matching no document changes
            // nothing and still returns true, as no error is reported.
            var result = Collection.Update(Query.EQ("name", name), MongoDB.Driver.Builders.Update.AddToSet("value", value));
            return !result.HasLastErrorMessage;
        }

        public bool AddValues(string name, string[] values)
        {
            if (string.IsNullOrEmpty(name) || values == null || values.Length == 0)
                return false;
            var result = Collection.Update(Query.EQ("name", name), MongoDB.Driver.Builders.Update.AddToSetEach("value", values.ToBsonValueArray()));
            return !result.HasLastErrorMessage;
        }

        public bool RemoveValue(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            var result = Collection.Update(Query.EQ("name", name), MongoDB.Driver.Builders.Update.Pull("value", value));
            return !result.HasLastErrorMessage;
        }

        public bool RemoveValues(string name, string[] values)
        {
            if (string.IsNullOrEmpty(name) || values == null || values.Length == 0)
                return false;
            // $pullAll drops every occurrence of each listed value, for example ["a","b","a"]
            // minus ["a"] leaves ["b"].
            var result = Collection.Update(Query.EQ("name", name), MongoDB.Driver.Builders.Update.PullAll("value", values.ToBsonValueArray()));
            return !result.HasLastErrorMessage;
        }

        public bool SetValues(string name, string[] values)
        {
            if (string.IsNullOrEmpty(name) || values == null || values.Length == 0)
                return false;
            // The whole array is replaced, e.g. ["a","b"] becomes ["c"]; an empty array is
            // refused, so this cannot clear the list.
            var result = Collection.Update(Query.EQ("name", name), MongoDB.Driver.Builders.Update.SetWrapped("value", values));
            return !result.HasLastErrorMessage;
        }
    }
}
