/*
 * Makes a DocLib storable: DbDocLib adds an ObjectId Id, implements IMongoModel, and is the
 * element type of DocLibMaintainer, which inserts it.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.BaseDocRepo
{
    public class DbDocLib : DocLib, IMongoModel
    {
        public MongoDB.Bson.ObjectId Id { get; set; }

        /// <summary>
        /// Copies all eighteen DocLib properties into a new DbDocLib, leaves Id at its default
        /// ObjectId.Empty, and maps null to null. A property added to DocLib must also be added
        /// here, or it is silently dropped.
        /// </summary>
        public static DbDocLib FromScanRecord(DocLib record)
        {
            if (record == null)
            {
                return null;
            }
            return new DbDocLib
                {
                    acc_name = record.acc_name,
                    author = record.author,
                    code = record.code,
                    committer = record.committer,
                    cre_time = record.cre_time,
                    culture = record.culture,
                    doc_id = record.doc_id,
                    domain = record.domain,
                    ext = record.ext,
                    hashid = record.hashid,
                    mimetype = record.mimetype,
                    path = record.path,
                    proj_id = record.proj_id,
                    remarks = record.remarks,
                    size = record.size,
                    up_time = record.up_time,
                    url = record.url,
                    version = record.version
                };
        }
    }
}
