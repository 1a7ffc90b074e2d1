/*
 * Adds an ObjectId Id to DocLibTemp so that DocLibTempMaintainer can store it; this Mongo Id is
 * separate from the string ID field that the maintainer matches on.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.BaseDocRepo
{
    public class DbDocLibTemp : DocLibTemp, IMongoModel
    {
        public MongoDB.Bson.ObjectId Id { get; set; }

        /// <summary>
        /// Copies all nine DocLibTemp fields, leaves Id at ObjectId.Empty, and maps null to null.
        /// </summary>
        public static DbDocLibTemp FromScanRecord(DocLibTemp record)
        {
            if (record == null)
            {
                return null;
            }
            return new DbDocLibTemp
                {
                    CreateTime = record.CreateTime,
                    FileSize = record.FileSize,
                    Hash = record.Hash,
                    IsDownLoad = record.IsDownLoad,
                    LocalPath = record.LocalPath,
                    Progress = record.Progress,
                    RemotePath = record.RemotePath,
                    State = record.State,
                    ID = record.ID
                };
        }
    }
}
