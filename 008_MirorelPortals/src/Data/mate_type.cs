/*
 * Maps the mate_type table, keyed by mt_id. Every column, including size and weight, is held as a
 * string, and nothing here parses them as numbers. The class is marked Obsolete, so uses raise
 * compiler warnings. Rows arrive through the DataRow cast or by deserializing the JSON under the
 * parameters entry, and the Can checks decide which operations a caller may attempt.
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
    [ModelAttribute(Keys = "mt_id", TableName = TableName)]
    public class mate_type : MySqlModel<mate_type>
    {
        public new const string TableName = "mate_type";

        /// <summary>
        /// 物料类别ID
        /// </summary>
        public string mt_id { get; set; }

        /// <summary>
        /// 物料类别
        /// </summary>
        public string mt_cate { get; set; }

        /// <summary>
        /// 尺寸
        /// </summary>
        public string size { get; set; }

        /// <summary>
        /// 重量
        /// </summary>
        public string weight { get; set; }

        /// <summary>
        /// 产商
        /// </summary>
        public string manufact { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string spec { get; set; }

        /// <summary>
        /// 包装单位
        /// </summary>
        public string unit { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public string meas_unit { get; set; }

        public static explicit operator mate_type(DataRow row)
        {
            return row.ToMySqlModel<mate_type>();
        }

        /// <summary>
        /// Insert needs mt_id and mt_cate; the remaining columns, such as size, unit and meas_unit,
        /// may all be empty.
        /// </summary>
        public override bool CanInsert()
        {
            return !string.IsNullOrEmpty(mt_id) && !string.IsNullOrEmpty(mt_cate);
        }

        /// <summary>
        /// Update and delete check only the key, so a partial object holding just mt_id passes.
        /// </summary>
        public override bool CanUpdate()
        {
            return !string.IsNullOrEmpty(mt_id);
        }

        public override bool CanDelete()
        {
            return !string.IsNullOrEmpty(mt_id);
        }

        /// <summary>
        /// Null when the parameters entry is missing or empty; otherwise the entry is deserialized
        /// as one mate_type.
        /// </summary>
        public new static mate_type FromHttpJSON(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<mate_type>();
        }
        /// <summary>
        /// Array form; an absent or empty entry gives null, not an empty array.
        /// </summary>
        public new static mate_type[] FromHttpJSONArray(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<mate_type[]>();
        }
    }
}
