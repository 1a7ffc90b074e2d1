/*
 * Manages ProfileFunction documents in the collection opened with "Diagnosis" and
 * "ProfileFunctions" and treats Name as a key. Both Add overloads refuse names that are already
 * stored, and several lookups, removals and replacements go by Name. Updates come in two styles:
 * Update(ObjectId, pairs) sets single fields in place, while UpdateByName and
 * Update(ProfileFunction) delete the stored document and insert the given one. Removals count an
 * empty id or name, or no match, as success.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql
{
    public class ProfileFunctionMaintainer : Mirorel.NoSql.MongoDataMaintainer<ProfileFunction>
    {
        public ProfileFunctionMaintainer() : base("Diagnosis", "ProfileFunctions") { }
        public ProfileFunction[] Get(ObjectId[] ids)
        {
            // Unlike the overload that takes names, empty input here yields null rather than an
            // empty array, so callers must check for null.
            if (ids == null || ids.Length == 0) return null;

            var _ids = MongoDBHelper.ToBsonValueArray(ids);
            var query = Query.In("_id", _ids);
            return Collection.Find(query).ToArray();
        }
        public ProfileFunction[] Get(string[] names)
        {
            // Empty input yields an empty array. Names with no stored match are simply absent from
            // the result.
            if (names == null || names.Length == 0) return new ProfileFunction[] { };

            var _names = MongoDBHelper.ToBsonValueArray(names);
            var query = Query.In("Name", _names);
            return Collection.Find(query).ToArray();
        }
        /// <summary>
        /// 取得指定的方法信息
        /// </summary>
        /// <param name="name">方法名称</param>
        /// <returns></returns>
        public ProfileFunction Get(string name)
        {
            var query = Query.EQ("Name", name);
            return this.Collection.Find(query).FirstOrDefault();
        }
        /// <summary>
        /// 添加方法
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Add(ProfileFunction data)
        {
            if (data == null || string.IsNullOrEmpty(data.Name)) return false;
            // Any stored document with this Name blocks the insert, so Add never replaces an
            // existing function.
            if (this.Collection.Find(Query.EQ("Name", data.Name)).Count() > 0) return false;

            var result = Collection.Insert(data);
            return !result.HasLastErrorMessage;
        }
        /// <summary>
        /// 添加方法
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Add(ProfileFunction[] data)
        {
            if (data == null || data.Length == 0) return false;
            List<string> names = new List<string>();
            foreach (var item in data)
            {
                names.Add(item.Name);
            }
            // One stored name anywhere in the batch rejects the whole batch. For example, adding A
            // and B when B is already stored inserts neither. Names repeated inside the batch are
            // not compared with each other.
            if (this.Collection.Find(Query.In("Name", MongoDBHelper.ToBsonValueArray(names.ToArray()))).Count() > 0) return false;

            // The result of the batch insert is not inspected, so true means only that the check
            // above passed.
            Collection.InsertBatch(data);
            return true;
        }
        /// <summary>
        /// 移出指定的方法
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Remove(string id)
        {
            // Nothing to remove counts as success, and so does an id with no stored document
            // below.
            if (string.IsNullOrEmpty(id)) return true;

            var collection = this.Collection;
            var query = Query.EQ("_id", ObjectId.Parse(id));
            if (collection.Count(query) == 0) return true;

            var result = collection.Remove(query);
            return !result.HasLastErrorMessage;
        }
        /// <summary>
        /// 根据名称移除指定方法
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool RemoveByName(string name)
        {
            if (string.IsNullOrEmpty(name)) return true;

            var collection = this.Collection;
            var query = Query.EQ("Name", name);
            if (collection.Count(query) == 0) return true;

            var result = collection.Remove(query);
            return !result.HasLastErrorMessage;
        }
        /// <summary>
        /// 更新指定的方法信息
        /// </summary>
        /// <param name="id">方法的ID</param>
        /// <param name="pvs">需要更新的属性名称及其值</param>
        /// <returns></returns>
        public bool Update(ObjectId id, NameValueObject<object>[] pvs)
        {
            if (id == ObjectId.Empty || pvs == null || pvs.Length == 0) return false;

            var collection = this.Collection;
            var query = Query.EQ("_id", id);

            // The first pair starts the $set builder and each later pair is added to the same
            // builder. For example, the pairs (a, 1) and (b, "y") yield one update that sets both
            // fields. BsonValue.Create converts each value, so a value it cannot map throws before
            // any write.
            UpdateBuilder update = MongoDB.Driver.Builders.Update.Set(pvs[0].name, BsonValue.Create(pvs[0].value));
            if (pvs.Length > 1)
            {
                for (int i = 1; i < pvs.Length; i++)
                {
                    var item = pvs[i];
                    update.Set(item.name, BsonValue.Create(item.value));
                }
            }
            var result = collection.Update(query, update);
            return !result.HasLastErrorMessage;
        }
        /// <summary>
        /// 根据名称修改方法信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool UpdateByName(ProfileFunction data)
        {
            if (data == null || string.IsNullOrEmpty(data.Name)) return false;

            var collection = this.Collection;
            var query = Query.EQ("Name", data.Name);

            // Every document with this Name is deleted before data is inserted. If none existed,
            // the call still inserts and acts as an add.
            var result = collection.Remove(query);
            if (result.HasLastErrorMessage) return false;

            result = collection.Insert(data);
            return !result.HasLastErrorMessage;
        }
        /// <summary>
        /// 修改指定的方法信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Update(ProfileFunction data)
        {
            if (data == null || (data.Id == ObjectId.Empty && string.IsNullOrEmpty(data.Name))) return false;

            var collection = this.Collection;
            // A document is matched by its id when one is set, otherwise by its name, so only one
            // document can be deleted.
            var query = data.Id != ObjectId.Empty ? Query.EQ("_id", data.Id) : Query.EQ("Name", data.Name);

            var result = collection.Remove(query);
            // When nothing was removed, the method returns before any insert, so nothing is
            // written.
            if (result.HasLastErrorMessage || result.DocumentsAffected == 0) return false;

            // Clearing Id makes the insert assign a new ObjectId. The replaced function's id
            // therefore changes, and callers holding the old id no longer find it.
            data.Id = ObjectId.Empty;
            result = collection.Insert(data);
            return !result.HasLastErrorMessage;
        }
    }
}
