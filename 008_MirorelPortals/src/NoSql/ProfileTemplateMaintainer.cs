/*
 * Stores ProfileTemplate documents in the Diagnosis database's profiles collection, addressed by
 * Name. Reads can resolve the Parent chain: each template that names a parent is fetched with that
 * parent, which is itself resolved first, and Configuration.Inherit merges the parent into the
 * child. Adds refuse existing names, removal treats a missing name as success, and updates $set
 * chosen fields. Clone copies one template under a new, unused name.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.NoSql;

namespace Mirorel.Portals.NoSql
{
    public class ProfileTemplateMaintainer : MongoDataMaintainer<ProfileTemplate>
    {
        public ProfileTemplateMaintainer()
            : base(NoSqlProfile.DB_DIAGNOSIS, NoSqlProfile.COLLECTION_PROFILES)
        {
        }

        public ProfileTemplate[] GetProfileTemplates(string[] names, bool loadParent = false)
        {
            if (names == null || names.Length == 0)
                return new ProfileTemplate[0];

            // Parent names are gathered while the matches are read, so all parents can be fetched
            // in one further query.
            var enumer = Collection.Find(Query.In("Name", MongoDBHelper.ToBsonValueArray(names))).GetEnumerator();
            List<ProfileTemplate> profList = new List<ProfileTemplate>();
            List<string> parents = new List<string>();
            while (enumer.MoveNext())
            {
                profList.Add(enumer.Current);
                if (!string.IsNullOrEmpty(enumer.Current.Parent))
                    parents.Add(enumer.Current.Parent);
            }

            if (loadParent)
            {
                if (parents.Count > 0)
                {
                    // The recursive call resolves each parent's own parent before returning it.
                    // For A with parent B and B with parent C, C is merged into B first, and then
                    // the merged B into A.
                    ProfileTemplate[] parentProfs = GetProfileTemplates(parents.ToArray(), loadParent);
                    for (int i = 0; i < parentProfs.Length; i++)
                    {
                        // Every child naming this parent inherits from it.
                        foreach (var p in profList)
                        {
                            if (parentProfs[i].Name == p.Parent)
                            {
                                Configuration.Inherit(p, parentProfs[i]);
                            }
                        }
                    }
                }
            }
            return profList.ToArray();
        }

        public ProfileTemplate GetProfileTemplate(string name, bool loadParent = false)
        {
            // Null when no template has this name. A parent name that matches nothing leaves the
            // template as stored.
            ProfileTemplate prof = Collection.Find(Query.EQ("Name", name)).FirstOrDefault();
            if (prof != null)
            {
                if (loadParent)
                {
                    if (!string.IsNullOrEmpty(prof.Parent))
                    {
                        var pprof = GetProfileTemplate(prof.Parent, loadParent);
                        if (pprof != null)
                        {
                            Configuration.Inherit(prof, pprof);
                        }
                    }
                }
            }
            return prof;
        }

        /// <summary>
        /// 添加诊断软件包配置
        /// </summary>
        public bool AddProfileTemplate(ProfileTemplate data)
        {
            if (data == null || string.IsNullOrEmpty(data.Name))
                return false;

            var coll = Collection;
            // Names stay unique, so an existing name makes the add fail.
            if (coll.Find(Query.EQ("Name", data.Name)).Count() > 0)
                return false;

            return !coll.Insert(data).HasLastErrorMessage;
        }

        /// <summary>
        /// 删除指定的诊断软件包
        /// </summary>
        public bool RemoveProfileTemplate(string name)
        {
            if (string.IsNullOrEmpty(name))
                return true;

            var coll = Collection;

            var query = Query.EQ("Name", name);

            // Nothing to remove is reported as success.
            if (coll.Count(query) == 0)
                return true;

            return !coll.Remove(query).HasLastErrorMessage;
        }

        /// <summary>
        /// 更新指定诊断软件包的指定属性
        /// </summary>
        public bool Update(string name, NameValueObject<object>[] pvs)
        {
            if (string.IsNullOrEmpty(name) || pvs == null || pvs.Length == 0)
                return false;

            var coll = Collection;
            var query = Query.EQ("Name", name);
            // The first pair starts the $set builder and the rest are chained on, so pvs needs at
            // least one pair.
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
        /// 克隆指定诊断软件包到新的包
        /// </summary>
        /// <param name="sourceName">源包名</param>
        /// <param name="newName">克隆后包名</param>
        /// <remarks>克隆后{Id=ObjectId.Empty, Name=newName}</remarks>
        /// <returns>创建的新的存储对象</returns>
        public ProfileTemplate Clone(string sourceName, string newName)
        {
            if (string.IsNullOrEmpty(sourceName) || string.IsNullOrEmpty(newName))
                return null;

            var coll = Collection;
            // Both names are searched at once. A count of 1 means either the source alone or the
            // new name alone exists. A count of 0 means neither exists, and 2 means the new name
            // is taken or the source is duplicated.
            var cursor = coll.Find(Query.In("Name", MongoDBHelper.ToBsonValueArray(new string[] { sourceName, newName })));
            if (cursor.Count() != 1) // 源不唯一或新个性已存在
            {
                return null;
            }

            var profile = cursor.FirstOrDefault();

            // Here the single match is the new name itself, so the source is missing.
            if (profile.Name != sourceName)
                return null;

            // Resetting the id makes the insert store a new document instead of reusing the
            // source's _id.
            profile.Id = MongoDB.Bson.ObjectId.Empty;
            profile.Name = newName;
            if (!coll.Insert(profile).HasLastErrorMessage)
                return profile;

            return null;
        }
    }
}
