/*
 * Holds the metadata of one stored document as plain settable properties; DocLibCondition declares
 * one FieldCondition per property under the same name, and DbDocLib.FromScanRecord copies each
 * property.
 */
using Mirorel.Portals;
using System;

namespace Mirorel.Portals.Data.NoSql.BaseDocRepo
{
    public class DocLib
    {
        public string doc_id { get; set; }
        public string hashid { get; set; }
        public string code { get; set; }
        public string domain { get; set; }
        public string proj_id { get; set; }
        public string acc_name { get; set; }
        public string ext { get; set; }
        public string mimetype { get; set; }
        public string path { get; set; }
        public string url { get; set; }
        public string culture { get; set; }
        /// <summary>
        /// size and both timestamps are nullable, so an unset value stays distinct from zero or
        /// DateTime.MinValue.
        /// </summary>
        public long? size { get; set; }
        public string author { get; set; }
        public string committer { get; set; }
        public string version { get; set; }
        public DateTime? cre_time { get; set; }
        public DateTime? up_time { get; set; }
        public string remarks { get; set; }
    }
}
