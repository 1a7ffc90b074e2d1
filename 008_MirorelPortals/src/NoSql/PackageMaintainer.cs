/*
 * Reads and writes SoftPackage documents in the Diagnosis database's package collection, with the
 * package Name as the working key. Lookups go by id, by name, or by vehicle and culture. Adds
 * refuse any name that is already stored, and removals treat a missing target as success. Changes
 * come in three forms: a $set of chosen fields by id, replacement by name, and replacement by id
 * or name, where both replacements are a remove followed by an insert. The obsolete profile search
 * turns a profile's package rule into a PackageCode filter and then runs the base search.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.NoSql;

namespace Mirorel.Portals.NoSql
{
    public class PackageMaintainer : MongoDataMaintainer<SoftPackage>
    {
        public PackageMaintainer()
            : base(NoSqlProfile.DB_DIAGNOSIS, NoSqlProfile.COLLECTION_PACKAGES)
        {
        }

        /// <summary>
        /// A null or empty id list yields null here, while the name overload below yields an empty
        /// array, so callers must handle both.
        /// </summary>
        public SoftPackage[] Get(MongoDB.Bson.ObjectId[] ids)
        {
            if (ids == null || ids.Length == 0)
                return null;

            return Collection.Find(
                Query.In("_id", MongoDBHelper.ToBsonValueArray(ids))).ToArray();
        }

        public SoftPackage[] Get(string[] names)
        {
            if (names == null || names.Length == 0)
                return new SoftPackage[0];

            return Collection.Find(Query.In("Name", MongoDBHelper.ToBsonValueArray(names))).ToArray();
        }

        /// <summary>
        /// 按车型查找软件包
        /// </summary>
        /// <param name="vehs">车型ID列表</param>
        /// <param name="lang">语言代码</param>
        /// <returns>匹配指定车型的所有软件包</returns>
        /// <remarks>如果指定语言为空则返回所有的指定车型的软件包配置，
        /// 如果指定车型为空则返回所有指定语言的软件包配置，<para>两者都为空则返回所有软件包配置，自己酌情处理此情况</para>
        /// </remarks>
        public SoftPackage[] Get(string[] vehs, string lang)
        {
            // Each filter is added only when its input is given. For vehs {"V1","V2"} and lang
            // "en", the result is Culture == "en" AND Vehicle in [V1,V2]. With lang empty, only
            // the Vehicle filter is used; with both missing, every package is returned.
            IMongoQuery query1 = null, query2 = null;
            if (vehs != null && vehs.Length > 0)
            {
                query1 = Query.In("Vehicle", MongoDBHelper.ToBsonValueArray(vehs));
            }
            if (!string.IsNullOrEmpty(lang))
            {
                query2 = Query.EQ("Culture", lang);
            }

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

            return Collection.Find(Query.And(query2, query1)).ToArray();
        }

        /// <summary>
        /// 依名称读取软件包<para>主键索引</para>
        /// </summary>
        /// <param name="name">软件包名称</param>
        public SoftPackage Get(string name)
        {
            // Null when no package has this name; if several share it, the first one the cursor
            // returns is used.
            return Collection.Find(Query.EQ("Name", name)).FirstOrDefault();
        }

        /// <summary>
        /// 添加软件包配置
        /// </summary>
        public bool Add(SoftPackage data)
        {
            if (data == null || string.IsNullOrEmpty(data.Name))
                return false;

            // Rejects a name that is already stored, which keeps names unique for the name-based
            // lookups and removals.
            if (Collection.Find(Query.EQ("Name", data.Name)).Count() > 0)
                return false;

            return !Collection.Insert<SoftPackage>(data).HasLastErrorMessage;
        }

        /// <summary>
        /// 批量添加软件包模型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Add(SoftPackage[] data)
        {
            if (data == null || data.Length == 0)
                return false;
            List<string> names = new List<string>();
            data.ToList().ForEach(pt => { names.Add(pt.Name); });

            // A single stored name matching any name in the batch rejects the whole batch, so
            // nothing is inserted.
            if (Collection.Find(Query.In("Name", MongoDBHelper.ToBsonValueArray(names.ToArray()))).Count() > 0)
                return false;

            Collection.InsertBatch<SoftPackage>(data);
            return true;
        }

        /// <summary>
        /// 删除指定软件包
        /// </summary>
        /// <param name="id"></param>
        public bool Remove(string id)
        {
            if (string.IsNullOrEmpty(id))
                return true;

            var coll = Collection;

            // ObjectId.Parse throws for text that is not a 24-digit hex id, so a malformed id
            // raises an exception instead of returning false.
            var query = Query.EQ("_id", ObjectId.Parse(id));

            // Nothing to remove counts as success, the same result as an empty id.
            if (coll.Count(query) == 0)
                return true;

            return !coll.Remove(query).HasLastErrorMessage;
        }

        /// <summary>
        /// 按名称删除指定的软件包
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool RemoveByName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return true;

            var coll = Collection;

            var query = Query.EQ("Name", name);

            if (coll.Count(query) == 0)
                return true;

            // The query removes every document with this name, not only the first.
            return !coll.Remove(query).HasLastErrorMessage;
        }

        public bool Update(ObjectId id, NameValueObject<object>[] pvs)
        {
            if (id == ObjectId.Empty || pvs == null || pvs.Length == 0)
                return false;

            var coll = Collection;
            var query = Query.EQ("_id", id);
            // The first pair starts the $set builder and the rest are chained onto it, so pvs must
            // hold at least one pair. For [{Name,"A"},{Version,"2"}] the update is $set Name "A",
            // Version "2".
            var ub = MongoDB.Driver.Builders.Update.Set(pvs[0].name, BsonValue.Create(pvs[0].value));
            if (pvs.Length > 1)
            {
                for (int i = 1; i < pvs.Length; i++)
                {
                    NameValueObject<object> nvo = pvs[i];
                    ub = ub.Set(nvo.name, BsonValue.Create(nvo.value));
                }
            }

            var wcr = coll.Update(query, ub);
            return !wcr.HasLastErrorMessage;
        }

        /// <summary>
        /// 更新指定软件包配置<para>实际操作是将依"Name"匹配的配置删除，然后将新对象添加到存储</para>
        /// </summary>
        /// <param name="data"></param>
        public bool UpdateByName(SoftPackage data)
        {
            if (data == null || string.IsNullOrEmpty(data.Name))
                return false;

            var coll = Collection;
            var query = Query.EQ("Name", data.Name);

            // The insert runs only if the remove reported no error. It also runs when no document
            // had the name, so this can add a package that was not stored yet.
            return (!coll.Remove(query).HasLastErrorMessage)
                && (!coll.Insert<SoftPackage>(data).HasLastErrorMessage);
        }

        /// <summary>
        /// 更新指定软件包配置<para>实际操作是将依"_id"或"Name"匹配的配置删除，然后将新对象添加到存储</para>
        /// </summary>
        /// <param name="data"></param>
        public bool Update(SoftPackage data)
        {
            if (data == null || (data.Id == ObjectId.Empty && string.IsNullOrEmpty(data.Name)))
                return false;

            var coll = Collection;
            // Matches the id when one is set, otherwise the name, so one call never deletes two different packages.
            var query = data.Id != ObjectId.Empty ? Query.EQ("_id", data.Id) : Query.EQ("Name", data.Name);
            var wcrDel = coll.Remove(query);

            // Unlike UpdateByName, nothing is inserted when no document matched, so this never
            // adds a package that was not already stored.
            if (wcrDel.HasLastErrorMessage || wcrDel.DocumentsAffected <= 0)
                return false;

            // 强制生成一个有效ObjectId, 如果如果不如此, 
            // mongo也会在返序列化时处理id=new ObjectId， 原因猜想是mongo通过输出的信息Cast to ObjectId failed, 进行值转化
            data.Id = ObjectId.Empty;

            return !coll.Insert<SoftPackage>(data).HasLastErrorMessage;
        }

        [Obsolete]
        public SoftPackage[] Get(PackageProfile profile, PackageCondition condition)
        {
            // With no profile, or with a PackageCode filter already set by the caller, the
            // condition is searched as given.
            if (profile == null)
                return Get((DataSearchCondition)condition);
            if (condition.PackageCode != null)
                return Get((DataSearchCondition)condition);

            // A missing package rule, or one marked IGN, leaves PackageCode unset, and the search
            // runs on the other conditions only.
            if (profile.Packages != null && profile.Packages.Cond != ConditionType.IGN)
            {
                condition.PackageCode = new FieldCondition<string>()
                {
                    Field = "PackageCode",
                    Values = profile.Packages.Expr
                };
                // NOT and NIN both become a not-in match; any other rule type falls back to the
                // default compare pattern.
                switch (profile.Packages.Cond)
                {
                    case ConditionType.EQ:
                        condition.PackageCode.ComparePattern = ComparePatterns.EQ;
                        break;
                    case ConditionType.IN:
                        condition.PackageCode.ComparePattern = ComparePatterns.IN;
                        break;
                    case ConditionType.NOT:
                    case ConditionType.NIN:
                        condition.PackageCode.ComparePattern = ComparePatterns.NIN;
                        break;
                    default:
                        condition.PackageCode.ComparePattern = default(ComparePatterns);
                        break;
                }
            }
            var result = Get((DataSearchCondition)condition);
            // The filter built from the profile is cleared after the search so the caller's
            // condition object does not carry it into later calls.
            condition.PackageCode = null;

            return result;
        }
    }
}
