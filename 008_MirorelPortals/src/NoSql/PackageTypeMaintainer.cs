/*
 * Keeps PackageType documents in the Diagnosis database's package-type collection, keyed by their
 * Code. Reads return all types, the types for a list of codes, or a single type. Adds, single or
 * batch, refuse any code that is already stored. Removal by code treats a missing type as success,
 * and updates $set chosen fields on the types with the given code.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.Enterprise.Data;
using Mirorel.NoSql;

namespace Mirorel.Portals.NoSql
{
    /// <summary>
    /// docs: https://docs.mongodb.org/csharp-driver/current/getting_started/
    /// </summary>
    public class PackageTypeMaintainer : MongoDataMaintainer<PackageType>
    {
        public PackageTypeMaintainer() : base(NoSqlProfile.DB_DIAGNOSIS, NoSqlProfile.COLLECTION_PACKAGETYPES) { }

        public PackageType[] GetAll()
        {
            return Collection.FindAll().ToArray();
        }

        /// <summary>
        /// A null or empty code list gives an empty array; codes with no stored type are just
        /// missing from the result.
        /// </summary>
        public PackageType[] Get(string[] codes)
        {
            if (codes == null || codes.Length == 0)
                return new PackageType[0];

            return Collection.Find(
                Query.In("Code", MongoDBHelper.ToBsonValueArray(codes))).ToArray();
        }
        /// <summary>
        /// get package types
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public PackageType Get(string code)
        {
            return Collection.Find(
                    Query.EQ("Code", code))
                    .FirstOrDefault();
        }
        /// <summary>
        /// add packageType
        /// </summary>
        public bool Add(PackageType data)
        {
            if (data == null || string.IsNullOrEmpty(data.Code))
                return false;

            // Codes stay unique: an existing code makes the add return false.
            if (Collection.Find(Query.EQ("Code", data.Code)).Count() > 0)
                return false;

            return !Collection.Insert<PackageType>(data).HasLastErrorMessage;
        }

        public bool Add(PackageType[] data)
        {
            if (data == null || data.Length == 0)
                return false;
            List<string> codes = new List<string>();
            data.ToList().ForEach(pt => { codes.Add(pt.Code); });

            // If any code in the batch is already stored, the whole batch is refused and nothing
            // is inserted.
            if (Collection.Find(Query.In("Code", MongoDBHelper.ToBsonValueArray(codes.ToArray()))).Count() > 0)
                return false;

            Collection.InsertBatch<PackageType>(data);
            return true;
        }

        /// <summary>
        /// 删除指定数据模型
        /// </summary>
        /// <param name="code"></param>
        public bool Remove(string code)
        {
            if (string.IsNullOrEmpty(code))
                return true;

            var coll = Collection;

            var query = Query.EQ("Code", code);

            // No stored type with this code is reported as success, the same as an empty code.
            if (coll.Count(query) == 0)
                return true;

            return !coll.Remove(query).HasLastErrorMessage;
        }

        /// <summary>
        /// Update the Package Type
        /// </summary>
        /// <param name="code">Code of the package type to change</param>
        /// <param name="pvs">at least has one element</param>
        public bool Update(string code, NameValueObject<object>[] pvs)
        {
            if (string.IsNullOrEmpty(code) || pvs == null || pvs.Length == 0)
                return false;

            var coll = Collection;
            var query = Query.EQ("Code", code);
            // The first pair opens the $set builder and later pairs are chained onto it.
            var ub = MongoDB.Driver.Builders.Update.Set(pvs[0].name, BsonValue.Create(pvs[0].value));

            if (pvs.Length > 1)
            {
                for (int i = 1; i < pvs.Length; i++)
                {
                    NameValueObject<object> nvo = pvs[i];
                    // For the second and later pairs, an array value goes through
                    // BsonArray.Create. For pvs [{Name,"X"},{Tags,new[]{"a","b"}}] the update sets
                    // Name to "X" and Tags to ["a","b"].
                    if (nvo.value is Array)
                        ub = ub.Set(nvo.name, MongoDB.Bson.BsonArray.Create(nvo.value));
                    else
                        ub = ub.Set(nvo.name, BsonValue.Create(nvo.value));
                }
            }

            var wcr = coll.Update(query, ub);
            return !wcr.HasLastErrorMessage;
        }
    }
}
