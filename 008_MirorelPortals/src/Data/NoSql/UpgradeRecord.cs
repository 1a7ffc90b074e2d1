/*
 * Holds one package upgrade attempt as a MongoDB document: the device serial, the package and its
 * versions, the run's timing and its status. The STAT_ and TYPE_ constants name the string values
 * used for Stat and Type, but the plain string setters accept any text.
 */
using MongoDB.Bson;
using System;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql
{
    public class UpgradeRecord : IMongoModel
    {
        public const string STAT_OK = "OK";
        public const string STAT_FAIL = "FAIL";
        public const string STAT_DOING = "DOING";

        public const string TYPE_DIAGNOSE_PACKAGE = "DiagnosePackage";
        public const string TYPE_OS_OTA_PACKAGE = "OsOtaPackage";
        public const string TYPE_APP = "APPPackage";

        public ObjectId Id { get; set; }

        public string Type { get; set; }

        public string SNo { get; set; }
         

        public string PackageCode { get; set; }
        public string DeviceMode { get; set; }

        public ObjectId PackageId { get; set; }

        public DateTime PackageCreationTime { get; set; }

        public string PackageMode { get; set; }

        public string VerFrom { get; set; }
        public string VerTo { get; set; }

        /// <summary>
        /// Nullable, so a start or end time that has not been recorded is stored as null rather
        /// than as DateTime.MinValue.
        /// </summary>
        public DateTime? Start { get; set; }

        public DateTime? End { get; set; }
        /// <summary>
        /// 记录创建时间
        /// </summary>
        public DateTime CreationTime { get; set; }

        public string Stat { get; set; }
        
    }
}
