/*
 * Maps the mt_map table, whose key is the pair p_mt and c_mt, so one row is one parent-child link
 * between material types with optional quantities. The class is marked Obsolete. Conversion from a
 * DataRow, or from JSON in the parameters entry, follows the same pattern as the other models.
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
    [ModelAttribute(Keys = "p_mt,c_mt", TableName = TableName)]
    public class mt_map : MySqlModel<mt_map>
    {
        public new const string TableName = "mt_map";

        /// <summary>
        /// 父物料型号
        /// </summary>
        public string p_mt { get; set; }

        /// <summary>
        /// 子物料型号，它是父物料型号的子件
        /// </summary>
        public string c_mt { get; set; }

        /// <summary>
        /// 数量或长度，以计量单位为单位
        /// </summary>
        public int? u_num { get; set; }

        /// <summary>
        /// 计量数量
        /// </summary>
        public int? meas_num { get; set; }

        public static explicit operator mt_map(DataRow row)
        {
            return row.ToMySqlModel<mt_map>();
        }

        /// <summary>
        /// Insert needs both key parts and at least one quantity. For example, u_num = null with
        /// meas_num = 3 passes, but both null fails; zero counts as a value.
        /// </summary>
        public override bool CanInsert()
        {
            return !string.IsNullOrEmpty(p_mt) && !string.IsNullOrEmpty(c_mt)
                   && (u_num.HasValue || meas_num.HasValue);
        }

        /// <summary>
        /// Update and delete need both halves of the composite key but no quantity.
        /// </summary>
        public override bool CanUpdate()
        {
            return !string.IsNullOrEmpty(p_mt) && !string.IsNullOrEmpty(c_mt);
        }

        public override bool CanDelete()
        {
            return CanUpdate();
        }

        /// <summary>
        /// Null when the parameters entry is missing or empty.
        /// </summary>
        public new static mt_map FromHttpJSON(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<mt_map>();
        }
        /// <summary>
        /// Array form; an absent or empty entry gives null rather than an empty array.
        /// </summary>
        public new static mt_map[] FromHttpJSONArray(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<mt_map[]>();
        }
    }
}
