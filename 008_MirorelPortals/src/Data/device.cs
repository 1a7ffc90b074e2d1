/*
 * Maps a row of the device table, keyed by sno, with nullable timestamps and flags covering
 * production, activation and the owning account and organization. An instance comes from a DataRow
 * via the explicit cast, or from the JSON carried in the parameters entry of a name-value
 * collection. Inserting needs both sno and active_code, while updating and deleting need only sno.
 */
namespace Mirorel.Portals.Data
{
    using System;
    using System.Collections.Specialized;
    using System.Data;
    using Mirorel.Enterprise;
    using Mirorel.Enterprise.Data;

    [Serializable]
    [ModelAttribute(Keys = "sno", TableName = TableName)]
    public class device : MySqlModel<device>
    {
        public new const string TableName = "device";

        public string sno { get; set; }

        public string dev_name { get; set; }

        public string dev_type { get; set; }

        public DateTime? product_time { get; set; }

        public string active_code { get; set; }

        public DateTime? active_time { get; set; }

        public string acc_name { get; set; }

        public string org_id { get; set; }

        public bool? svc_set { get; set; }

        public string pid { get; set; }

        public string chas { get; set; }

        public string osv { get; set; }

        public string appv { get; set; }

        public bool? pctool { get; set; }

        public string dev_id { get; set; }

        public string profile { get; set; }

        public string hwid { get; set; }

        /// <summary>
        /// Explicit cast from a DataRow; the ToMySqlModel extension maps columns to properties.
        /// </summary>
        public static explicit operator device(DataRow row)
        {
            return row.ToMySqlModel<device>();
        }

        /// <summary>
        /// A new device must carry an activation code, but the update and delete checks look only
        /// at the key.
        /// </summary>
        public override bool CanInsert()
        {
            return !string.IsNullOrEmpty(sno) && !string.IsNullOrEmpty(active_code);
        }

        public override bool CanUpdate()
        {
            return !string.IsNullOrEmpty(sno);
        }

        public override bool CanDelete()
        {
            return !string.IsNullOrEmpty(sno);
        }

        /// <summary>
        /// Null when the parameters entry is missing or empty; otherwise the entry is deserialized
        /// as a single device.
        /// </summary>
        public new static device FromHttpJSON(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }

            return jsonstr.DeserializeFromJSONEx<device>();
        }
        /// <summary>
        /// Array form of FromHttpJSON; an absent or empty entry gives null, not an empty array.
        /// </summary>
        public new static device[] FromHttpJSONArray(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }

            return jsonstr.DeserializeFromJSONEx<device[]>();
        }
    }
}
