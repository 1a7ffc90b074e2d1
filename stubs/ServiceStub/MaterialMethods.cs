// Stand-in for the server side of 011 Mirorel.Service (material and commit-history services): every call is handed to
// the project's own maintainers (008 Mirorel.Portals, 009 Mirorel.Repository.Data) on MariaDB through
// DataMaintainerFactory, so each answer is computed from the request and the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.Portals.Data.Sql.Material;
using Mirorel.Repository.Data;
using Mirorel.Sql;

namespace Mirorel.ServiceStub
{
    static class MaterialMethods
    {
        /// <summary>
        /// Connection string name (Mirorel.ServiceStub.exe.config) of the database the maintainers use.
        /// </summary>
        public const string AccesserName = "mirorel_service";

        [StubMethod("MaterialAdd")] static object MaterialAdd(StubRequest r) { return Add<mate, ImateMaintainer>(r); }
        [StubMethod("MaterialAddRange")] static object MaterialAddRange(StubRequest r) { return AddRange<mate, ImateMaintainer>(r); }
        [StubMethod("MaterialUpdate")] static object MaterialUpdate(StubRequest r) { return Update<mate, ImateMaintainer>(r); }
        [StubMethod("MaterialRemove")] static object MaterialRemove(StubRequest r) { return Remove<mate, ImateMaintainer, mateCondition>(r); }
        [StubMethod("MaterialGet")] static object MaterialGet(StubRequest r) { return Get<mate, ImateMaintainer>(mateCondition.FromNameValueCollection(r.Form)); }

        [StubMethod("MaterialCategoryAdd")] static object MaterialCategoryAdd(StubRequest r) { return Add<mate_cate, Imate_cateMaintainer>(r); }
        [StubMethod("MaterialCategoryAddRange")] static object MaterialCategoryAddRange(StubRequest r) { return AddRange<mate_cate, Imate_cateMaintainer>(r); }
        [StubMethod("MaterialCategoryUpdate")] static object MaterialCategoryUpdate(StubRequest r) { return Update<mate_cate, Imate_cateMaintainer>(r); }
        [StubMethod("MaterialCategoryRemove")] static object MaterialCategoryRemove(StubRequest r) { return Remove<mate_cate, Imate_cateMaintainer, mate_cateCondition>(r); }
        [StubMethod("MaterialCategoryGet")] static object MaterialCategoryGet(StubRequest r) { return Get<mate_cate, Imate_cateMaintainer>(mate_cateCondition.FromNameValueCollection(r.Form)); }

        [StubMethod("MaterialMapAdd")] static object MaterialMapAdd(StubRequest r) { return Add<mate_map, Imate_mapMaintainer>(r); }
        [StubMethod("MaterialMapAddRange")] static object MaterialMapAddRange(StubRequest r) { return AddRange<mate_map, Imate_mapMaintainer>(r); }
        [StubMethod("MaterialMapUpdate")] static object MaterialMapUpdate(StubRequest r) { return Update<mate_map, Imate_mapMaintainer>(r); }
        [StubMethod("MaterialMapRemove")] static object MaterialMapRemove(StubRequest r) { return Remove<mate_map, Imate_mapMaintainer, mate_mapCondition>(r); }
        [StubMethod("MaterialMapGet")] static object MaterialMapGet(StubRequest r) { return Get<mate_map, Imate_mapMaintainer>(mate_mapCondition.FromNameValueCollection(r.Form)); }

        [StubMethod("MaterialTypeAdd")] static object MaterialTypeAdd(StubRequest r) { return Add<mate_type, Imate_typeMaintainer>(r); }
        [StubMethod("MaterialTypeAddRange")] static object MaterialTypeAddRange(StubRequest r) { return AddRange<mate_type, Imate_typeMaintainer>(r); }
        [StubMethod("MaterialTypeUpdate")] static object MaterialTypeUpdate(StubRequest r) { return Update<mate_type, Imate_typeMaintainer>(r); }
        [StubMethod("MaterialTypeRemove")] static object MaterialTypeRemove(StubRequest r) { return Remove<mate_type, Imate_typeMaintainer, mate_typeCondition>(r); }
        [StubMethod("MaterialTypeGet")] static object MaterialTypeGet(StubRequest r) { return Get<mate_type, Imate_typeMaintainer>(mate_typeCondition.FromNameValueCollection(r.Form)); }

        [StubMethod("MaterialTypeMapAdd")] static object MaterialTypeMapAdd(StubRequest r) { return Add<mt_map, Imt_mapMaintainer>(r); }
        [StubMethod("MaterialTypeMapAddRange")] static object MaterialTypeMapAddRange(StubRequest r) { return AddRange<mt_map, Imt_mapMaintainer>(r); }
        [StubMethod("MaterialTypeMapUpdate")] static object MaterialTypeMapUpdate(StubRequest r) { return Update<mt_map, Imt_mapMaintainer>(r); }
        [StubMethod("MaterialTypeMapRemove")] static object MaterialTypeMapRemove(StubRequest r) { return Remove<mt_map, Imt_mapMaintainer, mt_mapCondition>(r); }
        [StubMethod("MaterialTypeMapGet")] static object MaterialTypeMapGet(StubRequest r) { return Get<mt_map, Imt_mapMaintainer>(mt_mapCondition.FromNameValueCollection(r.Form)); }

        [StubMethod("CommitAdd")] static object CommitAdd(StubRequest r) { return Add<commit_history, Icommit_historyMaintainer>(r); }
        [StubMethod("CommitAddRange")] static object CommitAddRange(StubRequest r) { return AddRange<commit_history, Icommit_historyMaintainer>(r); }
        [StubMethod("CommitSearch")] static object CommitSearch(StubRequest r) { return Get<commit_history, Icommit_historyMaintainer>(commit_historyCondition.FromNameValueCollection(r.Form)); }

        /// <summary>
        /// mt_id, count → the next count material numbers of that type, comma separated: mt_id followed by a
        /// 6-digit sequence, one past the highest such number stored.
        /// </summary>
        [StubMethod("MaterialNextNo")]
        static object MaterialNextNo(StubRequest r)
        {
            string mt_id = r["mt_id"];
            int count;
            if (string.IsNullOrEmpty(mt_id)) throw new StubException(1, "mt_id must be set");
            if (!int.TryParse(r["count"], out count) || count < 1) throw new StubException(2, "count must be a positive number");
            var stored = Use<ImateMaintainer, mate[]>(m => m.Search(KeyCondition<mateCondition>(new Dictionary<string, string> { { "mt_id", mt_id } })));
            long last = 0, n;
            foreach (var d in stored ?? new mate[0])
                if (d.mate_no.StartsWith(mt_id) && long.TryParse(d.mate_no.Substring(mt_id.Length), out n) && n > last) last = n;
            return string.Join(",", Enumerable.Range(1, count).Select(i => mt_id + (last + i).ToString("D6")));
        }

        static T Parse<T>(StubRequest r)
        {
            string json = r.Form["parameters"];
            if (string.IsNullOrEmpty(json)) throw new StubException(1, "parameters must be set");
            return json.DeserializeFromJSONEx<T>();
        }

        static TResult Use<TMaintainer, TResult>(Func<TMaintainer, TResult> func) where TMaintainer : class, IDataMaintainer
        {
            return DataMaintainerFactory.UsingDataMaintainer<TResult, TMaintainer>(m =>
            {
                if (m == null) throw new StubException(500, "no maintainer for " + typeof(TMaintainer).Name);
                return func(m);
            }, AccesserName);
        }

        static bool Add<T, TMaintainer>(StubRequest r) where T : class, IModel where TMaintainer : class, IDataMaintainer<T>
        {
            T data = Parse<T>(r);
            if (data == null || !data.CanInsert()) throw new StubException(3, "invalid record");
            return Use<TMaintainer, bool>(m => m.Add(data));
        }

        static bool AddRange<T, TMaintainer>(StubRequest r) where T : class, IModel where TMaintainer : class, IDataMaintainer<T>
        {
            T[] data = Parse<T[]>(r);
            if (data == null || data.Length == 0 || data.Any(d => d == null || !d.CanInsert())) throw new StubException(3, "invalid records");
            return Use<TMaintainer, bool>(m => m.AddRange(data));
        }

        static bool Update<T, TMaintainer>(StubRequest r) where T : class, IModel where TMaintainer : class, IDataMaintainer<T>
        {
            T data = Parse<T>(r);
            if (data == null || !data.CanUpdate()) throw new StubException(3, "invalid record");
            return Use<TMaintainer, bool>(m => m.Update(data));
        }

        /// <summary>
        /// parameters = {"key":"value",...}: deletes every stored row whose named columns equal the non-empty values;
        /// true when at least one row was found and all of them were deleted.
        /// </summary>
        static bool Remove<T, TMaintainer, TCondition>(StubRequest r) where T : class, IModel where TMaintainer : class, IDataMaintainer<T>
            where TCondition : DataSearchCondition, new()
        {
            var keys = Parse<Dictionary<string, string>>(r);
            if (keys == null || keys.Values.All(string.IsNullOrEmpty)) throw new StubException(1, "keys must be set");
            var condition = KeyCondition<TCondition>(keys);
            return Use<TMaintainer, bool>(m =>
            {
                var rows = m.Search(condition);
                if (rows == null || rows.Length == 0) return false;
                return rows.Aggregate(true, (ok, row) => m.Delete(row) && ok);
            });
        }

        static DataSearchResult<T> Get<T, TMaintainer>(DataSearchCondition condition) where T : class, IModel where TMaintainer : class, IDataMaintainer<T>
        {
            T[] rows = Use<TMaintainer, T[]>(m => m.Search(condition));
            return new DataSearchResult<T> { totalCount = condition.Total, pageIndex = condition.PageIndex, pageSize = condition.PageSize, result = rows ?? new T[0] };
        }

        /// <summary>
        /// A condition with an equality filter per non-empty value (property of the same name), no paging.
        /// </summary>
        static TCondition KeyCondition<TCondition>(IDictionary<string, string> keys) where TCondition : DataSearchCondition, new()
        {
            var condition = new TCondition();
            foreach (var k in keys.Where(k => !string.IsNullOrEmpty(k.Value)))
            {
                var property = typeof(TCondition).GetProperty(k.Key);
                if (property == null) throw new StubException(1, "unknown key " + k.Key);
                property.SetValue(condition, new FieldCondition<string> { ComparePattern = ComparePatterns.EQ, Field = k.Key, Values = new[] { k.Value } });
            }
            return condition;
        }
    }
}
