using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.RuleEngine
{
    /// <summary>
    /// Rules are unique by the pair of Code and Type, so the same Code may appear under different
    /// Types.
    /// </summary>
    public class ConfigPackageRuleMaintainer : MongoDataMaintainer<ConfigPackageRule>
    {
        public ConfigPackageRuleMaintainer() : base("Diagnosis", "ConfigPackageRule") { }

        /// <summary>
        /// 取得指定ID的数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ConfigPackageRule Get(string id)
        {
            // ObjectId.Parse throws when the non-empty id is not a valid ObjectId.
            if (id == null || id.Length == 0) return null;
            var query = Query.EQ("_id", ObjectId.Parse(id));
            return this.Collection.Find(query).FirstOrDefault();
        }
        /// <summary>
        /// 添加指定数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Add(ConfigPackageRule data)
        {
            if (data == null || string.IsNullOrEmpty(data.Name)|| string.IsNullOrEmpty(data.Code) || string.IsNullOrEmpty(data.Type)) return false;
            // The duplicate check and the insert are separate calls, so concurrent adds can create
            // duplicates.
            if (this.Collection.Find(
                Query.And(
                Query.EQ("Code", data.Code),
                Query.EQ("Type", data.Type))).Count() > 0) return false;

            var result = Collection.Insert(data);
            return !result.HasLastErrorMessage;
        }
        /// <summary>
        /// 移除指定数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Remove(string id)
        {
            if (string.IsNullOrEmpty(id)) return true;

            var collection = this.Collection;
            var query = Query.EQ("_id", ObjectId.Parse(id));
            if (collection.Count(query) == 0) return true;

            var result = collection.Remove(query);
            return !result.HasLastErrorMessage;
        }
        /// <summary>
        /// 修改指定数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Update(ConfigPackageRule data)
        {
            if (data == null || (data.Id == ObjectId.Empty && string.IsNullOrEmpty(data.Code))) return false;

            var collection = this.Collection;
            // The existence check accepts a match on Code, but Save writes by Id. With an empty
            // Id, the Id of the rule with the same Code and Type is taken so that Save replaces it.
            // Because Code is unique only together with Type, a Code match may also belong to
            // another rule.
            var query = Query.Or(
                Query.EQ("_id", data.Id),
                Query.EQ("Code", data.Code));
            var existing = collection.Find(data.Id == ObjectId.Empty ? Query.And(Query.EQ("Code", data.Code), Query.EQ("Type", BsonValue.Create(data.Type))) : query).FirstOrDefault();
            if (existing == null) return false;
            if (data.Id == ObjectId.Empty) data.Id = existing.Id;

            var result = collection.Save(data);
            return !result.HasLastErrorMessage;
        }
        /// <summary>
        /// 修改状态
        /// </summary>
        /// <param name="id"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool UpdateStatus(string id, string status)
        {
            // The status text is not checked against the valid and invalid values.
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(status)) return false;

            var query = Query.EQ("_id", ObjectId.Parse(id));
            var update = MongoDB.Driver.Builders.Update.Set("Status", status);
            // A missing id updates nothing and still returns true.
            var result = Collection.Update(query, update);
            return !result.HasLastErrorMessage;
        }
        /// <summary>
        /// 指定状态的规则
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public List<ConfigPackageRule> FindList(string status)
        {
            // A null status matches documents whose Status is null or missing.
            return this.Collection.Find(Query.EQ("Status", status)).ToList();
        }

    }

}
