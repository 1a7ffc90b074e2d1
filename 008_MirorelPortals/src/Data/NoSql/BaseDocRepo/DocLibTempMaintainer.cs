/*
 * Stores, batch-inserts, updates and deletes DbDocLibTemp documents through the inherited
 * Collection, matching updates and deletes on the string ID field.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver.Builders;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.BaseDocRepo
{
    public class DocLibTempMaintainer : MongoDataMaintainer<DbDocLibTemp>
    {
        public DocLibTempMaintainer()
            : base("BaseDocLib", "doc_lib_temp")
        { }

        public bool Add(DbDocLibTemp data)
        {
            if (data == null)
            {
                return false;
            }
            var result = Collection.Insert(data);
            return result.HasLastErrorMessage == false;
        }

        /// <summary>
        /// Validates the whole array first, so a single null item means nothing is inserted; the
        /// InsertBatch result is not inspected.
        /// </summary>
        public bool AddRange(DbDocLibTemp[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            foreach (var item in data)
            {
                if (item == null)
                {
                    return false;
                }
            }
            Collection.InsertBatch(data);
            return true;
        }

        /// <summary>
        /// Writes all eight fields other than ID from data, so callers must send a fully populated
        /// record; fields not meant to change have to carry their current values.
        /// </summary>
        public bool Update(DbDocLibTemp data)
        {
            if (data == null)
            {
                return false;
            }
            if (data.CreateTime == null)
            {
                return false;
            }
            // Matches on the string ID, not on the Mongo _id. A record without CreateTime is
            // not updated.
            var result = Collection.Update(Query.EQ("ID", data.ID), 
                MongoDB.Driver.Builders.Update.Set("Hash", data.Hash)
                .Set("CreateTime", data.CreateTime.Value)
                .Set("FileSize", data.FileSize)
                .Set("IsDownLoad", data.IsDownLoad)
                .Set("LocalPath", data.LocalPath)
                .Set("Progress", data.Progress)
                .Set("RemotePath", data.RemotePath)
                .Set("State", data.State));
            // Without a multi flag the server changes at most one document with this ID, and an
            // unmatched ID is not reported as an error, so the method can return true when nothing
            // changed.
            return result.HasLastErrorMessage == false;
        }

        public bool Remove(DbDocLibTemp data)
        {
            if (data == null)
            {
                return false;
            }
            // Deletes every document whose ID equals data.ID; as with Update, no match still
            // yields true.
            var result = Collection.Remove(Query.EQ("ID", data.ID));
            return result.HasLastErrorMessage == false;
        }
    }
}
