/*
 * Maps the svcard table, keyed by cid, with zone, device, organization and service-set ids, three
 * nullable dates and a day count. Besides the DataRow cast and FromHttpJSON, FromHttp builds a
 * model field by field from separate request entries. Deletion is always refused, so a card can be
 * inserted once cid, svcset and orgid are set, and afterwards updated by cid.
 */
namespace Mirorel.Portals.Data
{
    using System;
    using System.Collections.Specialized;
    using System.Data;
    using Mirorel.Enterprise.Data;
    using Mirorel.Enterprise;

    [Serializable]
    [ModelAttribute(Keys = "cid", TableName = TableName)]
    public class svcard : MySqlModel<svcard>
    {
        public new const string TableName = "svcard";

        public string cid { get; set; }

        public string zone { get; set; }

        public string devid { get; set; }

        public string orgid { get; set; }

        public string svcset { get; set; }

        public DateTime? reg_time { get; set; }

        public DateTime? act_time { get; set; }

        public DateTime? deadline { get; set; }

        public int? svcdays { get; set; }

        public static explicit operator svcard(DataRow row)
        {
            return row.ToMySqlModel<svcard>();
        }

        public override bool CanInsert()
        {
            return !string.IsNullOrEmpty(cid) && !string.IsNullOrEmpty(svcset) && !string.IsNullOrEmpty(orgid);
        }

        public override bool CanUpdate()
        {
            return !string.IsNullOrEmpty(cid);
        }

        /// <summary>
        /// Always false, so no service card passes the delete check.
        /// </summary>
        public override bool CanDelete()
        {
            return false;
        }

        /// <summary>
        /// Copies each non-empty entry into the matching property, and absent or empty entries
        /// leave the property null. An empty collection therefore yields an object with every
        /// property null, which fails both CanInsert and CanUpdate.
        /// </summary>
        public static svcard FromHttp(NameValueCollection parameters)
        {
            var result = new svcard();
            
            if (!string.IsNullOrEmpty(parameters["cid"]))
            {
                result.cid = parameters["cid"];
            }
            if (!string.IsNullOrEmpty(parameters["zone"]))
            {
                result.zone = parameters["zone"];
            }
            if (!string.IsNullOrEmpty(parameters["devid"]))
            {
                result.devid = parameters["devid"];
            }
            if (!string.IsNullOrEmpty(parameters["orgid"]))
            {
                result.orgid = parameters["orgid"];
            }
            if (!string.IsNullOrEmpty(parameters["svcset"]))
            {
                result.svcset = parameters["svcset"];
            }
            if (!string.IsNullOrEmpty(parameters["reg_time"]))
            {
                // DateTime.Parse throws FormatException on unreadable text, so one bad date aborts
                // the whole build instead of being skipped; parsing follows the current culture.
                result.reg_time = DateTime.Parse(parameters["reg_time"]);
            }
            if (!string.IsNullOrEmpty(parameters["act_time"]))
            {
                result.act_time = DateTime.Parse(parameters["act_time"]);
            }
            if (!string.IsNullOrEmpty(parameters["deadline"]))
            {
                result.deadline = DateTime.Parse(parameters["deadline"]);
            }
            if (!string.IsNullOrEmpty(parameters["svcdays"]))
            {
                // int.Parse throws on non-numeric or out-of-range text such as 3000000000, unlike
                // trade.FromHttp, which uses TryParse.
                result.svcdays = int.Parse(parameters["svcdays"]);
            }
            return result;
        }

        /// <summary>
        /// Null when the parameters entry is missing or empty; otherwise the entry is deserialized
        /// as one svcard.
        /// </summary>
        public new static svcard FromHttpJSON(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }

            return jsonstr.DeserializeFromJSONEx<svcard>();
        }
    }
}
