/*
 * Adds DbDocLib documents, one at a time or as a batch, through the Collection inherited from
 * MongoDataMaintainer.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.BaseDocRepo
{
    public class DocLibMaintainer : MongoDataMaintainer<DbDocLib>
    {
        public DocLibMaintainer()
            : base("BaseDocLib", "doc_lib")
        { }

        public bool Add(DbDocLib data)
        {
            if (data == null)
            {
                return false;
            }
            var result = Collection.Insert(data);
            return result.HasLastErrorMessage == false;
        }

        /// <summary>
        /// Rejects a null or empty array, or one holding any null item, before anything is written;
        /// once InsertBatch returns normally it reports true without inspecting a result.
        /// </summary>
        public bool AddRange(DbDocLib[] data)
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
    }
}
