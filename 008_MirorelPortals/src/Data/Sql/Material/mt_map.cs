/*
 * Maps one row of the mt_map table, keyed on p_mt and c_mt together, to a MySQL model. The
 * explicit operator converts a DataRow. FromHttpJSON and FromHttpJSONArray read JSON under the
 * "parameters" key and return null when that key is missing or empty.
 */
using System;
using System.Data;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

using Mirorel.Sql;


namespace Mirorel.Portals.Data.Sql.Material
{
    [Serializable]
    [ModelAttribute(Keys = "p_mt,c_mt", TableName = "mt_map")]
    public class mt_map : Mirorel.Enterprise.Data.MySqlModel<mt_map>
    {
        public const String TableName = "mt_map";

        public System.String p_mt { get; set; }
        public System.String c_mt { get; set; }
        /// <summary>
        /// u_num and meas_num are nullable, so a row may leave them unset.
        /// </summary>
        public System.Nullable<int> u_num { get; set; }
        public System.Nullable<int> meas_num { get; set; }

        #region BlackOrWhiteList

        /// <summary>
        /// Change the explicit operator row convert into this Model.
        /// </summary>
        public static explicit operator mt_map(DataRow row) { return row.ToMySqlModel<mt_map>(); }

        public override Boolean CanInsert()
        {
            // Both key parts are required. A row with only p_mt cannot be inserted, updated or
            // deleted, since the other two checks reuse this one.
            return !String.IsNullOrEmpty(p_mt) && !String.IsNullOrEmpty(c_mt);
        }
        public override Boolean CanUpdate()
        {
            return CanInsert();
        }
        public override Boolean CanDelete()
        {
            return CanInsert();
        }

        #endregion

        #region HttpJSON

        /// <summary>
        /// 从网络参数创建对象
        /// </summary>
        /// <param name="parameters">网络提交的参数集</param>
        public static mt_map FromHttpJSON(NameValueCollection parameters)
        {
            var pString = parameters["parameters"];
            if (String.IsNullOrEmpty(pString)) return null;

            return pString.DeserializeFromJSONEx<mt_map>();
        }

        public static mt_map[] FromHttpJSONArray(NameValueCollection parameters)
        {
            var pString = parameters["parameters"];
            if (String.IsNullOrEmpty(pString)) return null;

            return pString.DeserializeFromJSONEx<mt_map[]>();
        }



        #endregion
    }
}
