/*
 * Maps the mate_cate table, keyed by mc_id, to a two-field model. The class is marked Obsolete, so
 * any use of it raises a compiler warning. It converts from a DataRow or from the JSON in the
 * parameters entry, and it requires a name only on insert.
 */
namespace Mirorel.Portals.Data
{
    using System;
    using System.Collections.Specialized;
    using System.Data;
    using Mirorel.Enterprise;
    using Mirorel.Enterprise.Data;

    [Obsolete]
    [Serializable]
    [ModelAttribute(Keys = "mc_id", TableName = TableName)]
    public class mate_cate : MySqlModel<mate_cate>
    {
        public new const string TableName = "mate_cate";

        /// <summary>
        /// 类别ID
        /// </summary>
        public string mc_id { get; set; }

        /// <summary>
        /// 类别名
        /// </summary>
        public string mc_name { get; set; }

        public static explicit operator mate_cate(DataRow row)
        {
            return row.ToMySqlModel<mate_cate>();
        }

        /// <summary>
        /// Both id and name are needed to insert; update and delete check only the key mc_id.
        /// </summary>
        public override bool CanInsert()
        {
            return !string.IsNullOrEmpty(mc_id) && !string.IsNullOrEmpty(mc_name);
        }

        public override bool CanUpdate()
        {
            return !string.IsNullOrEmpty(mc_id);
        }

        public override bool CanDelete()
        {
            return !string.IsNullOrEmpty(mc_id);
        }

        /// <summary>
        /// Returns null when the parameters entry is missing or empty.
        /// </summary>
        public new static mate_cate FromHttpJSON(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<mate_cate>();
        }
        /// <summary>
        /// Array form; an absent or empty entry gives null rather than an empty array.
        /// </summary>
        public new static mate_cate[] FromHttpJSONArray(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<mate_cate[]>();
        }
    }
}
