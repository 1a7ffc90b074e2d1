/*
 * Maps the ota_profile table, one row per sno, holding a target version string and a cause text.
 * Insert, update and delete each require only a non-empty sno. The model is built from a DataRow
 * or from JSON in the parameters entry.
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
    public class ota_profile : MySqlModel<ota_profile>
    {
        public new const string TableName = "ota_profile";

        public string sno { get; set; }

        public string tgt_ver { get; set; }

        public string cause { get; set; }

        public static explicit operator ota_profile(DataRow row)
        {
            return row.ToMySqlModel<ota_profile>();
        }

        /// <summary>
        /// The key is the only required field, so tgt_ver and cause may be empty even on insert.
        /// </summary>
        public override bool CanInsert()
        {
            return !string.IsNullOrEmpty(sno);
        }

        public override bool CanUpdate()
        {
            return CanInsert();
        }

        public override bool CanDelete()
        {
            return CanInsert();
        }

        /// <summary>
        /// Null when the parameters entry is missing or empty.
        /// </summary>
        public new static ota_profile FromHttpJSON(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<ota_profile>();
        }
        /// <summary>
        /// Array form; an absent or empty entry gives null, not an empty array.
        /// </summary>
        public new static ota_profile[] FromHttpJSONArray(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<ota_profile[]>();
        }
    }
}
