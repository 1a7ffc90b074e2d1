/*
 * Plain fields of one diagnose log, used as the input shape for diagnoselogMaintainer.AddOrUpdate
 * and as the base of the stored diagnoselog. Value-type fields are nullable so that the upsert can
 * skip a value that was never set instead of writing a default. content carries BsonIgnore, so
 * class-based serialization leaves it out, and only the maintainer's explicit Set writes it.
 */
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Mirorel.Portals.Data.NoSql
{
    public class diagnoselogModel
    {
        public string sno { get; set; }

        public int? reportId { get; set; }

        /// <summary>
        /// This is the key that AddOrUpdate and Remove match on; either method does nothing and
        /// returns false when it is null or empty.
        /// </summary>
        public string rep_guid { get; set; }

        public string category { get; set; }

        public string vehicle { get; set; }

        public string packagename { get; set; }

        public DateTime? time { get; set; }

        public int? duration { get; set; }

        public string state { get; set; }

        [BsonIgnoreAttribute]
        public string content { get; set; }

        public string trace_file { get; set; }

        public string att_file1 { get; set; }

        public string att_file2 { get; set; }

        public string att_file3 { get; set; }

        public string remarks { get; set; }

        public string pack_id { get; set; }

        public string pack_ver { get; set; }

        public string app_ver { get; set; }

        public string ui_ver { get; set; }

        public string model { get; set; }

        public string bill_order { get; set; }

        public string cust_name { get; set; }

        public string cust_email { get; set; }
        
        public string cust_tel { get; set; }

        public string cust_addr { get; set; }

        public long? vehSysId { get; set; }

        public string vin { get; set; }

        public string md5 { get; set; }

        public long? size { get; set; }

        public string country { get; set; }

        public string province { get; set; }

        public string city { get; set; }

        public string district { get; set; }

        public string diag_path { get; set; }
    }
}
