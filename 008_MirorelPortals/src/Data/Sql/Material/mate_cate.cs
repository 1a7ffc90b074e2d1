using System;
using System.Collections.Specialized;
using System.Data;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.Sql.Material
{
    /// <summary>
    /// 物料类别
    /// </summary>
    [Serializable]
    [ModelAttribute(TableName = TableName, Keys = "mc_id")]
    public class mate_cate : MySqlModel<mate_cate>
    {
        /// <summary>
        /// 表名。
        /// </summary>
        public const string TableName = "mate_cate";

        /// <summary>
        /// 类别名
        /// </summary>
        public string mc_id { get; set; }
        /// <summary>
        /// 类别名称
        /// </summary>
        public string mc_name { get; set; }
        /// <summary>
        /// 级别
        /// </summary>
        public string lvl { get; set; }

        /// <summary>
        /// 将 DataRow 对象转化为 mate_cate 对象。
        /// </summary>
        /// <param name="row">DataRow 对象。</param>
        /// <returns>mate_cate 对象。</returns>
        public static explicit operator mate_cate(DataRow row)
        {
            // Columns are mapped to properties by the shared MySql model conversion.
            return row.ToMySqlModel<mate_cate>();
        }

        /// <summary>
        /// 验证该对象实例是否可以增加。
        /// </summary>
        public override bool CanInsert()
        {
            // mc_id is the key and mc_name is required; lvl may be left empty.
            return !string.IsNullOrEmpty(mc_id) &&
                !string.IsNullOrEmpty(mc_name);
        }

        /// <summary>
        /// 验证该对象实例是否可以更新。
        /// </summary>
        public override bool CanUpdate()
        {
            // Update and delete use the same rule as insert, so a delete also needs mc_name even
            // though mc_id alone is the key.
            return CanInsert();
        }

        /// <summary>
        /// 验证该对象实例是否可以删除。
        /// </summary>
        public override bool CanDelete()
        {
            return CanInsert();
        }

        #region HTTP

        /// <summary>
        /// HTTP 解析 mate_cate 对象。
        /// </summary>
        /// <param name="parameters">Http 参数集。</param>
        /// <returns>解析后的 mate_cate 对象。</returns>
        public static mate_cate FromHttpJSON(NameValueCollection parameters)
        {
            // The whole record arrives as JSON under the single form key "parameters".
            string value = parameters["parameters"];
            if (string.IsNullOrEmpty(value))
            {
                // An absent or empty value gives null, not an empty object, so callers must check
                // for it.
                return null;
            }
            return HelperRoutines.DeserializeFromJSONEx<mate_cate>(value);
        }

        /// <summary>
        /// HTTP 解析 mate_cate 对象数组。
        /// </summary>
        /// <param name="parameters">Http 参数集。</param>
        /// <returns>解析后的 mate_cate 对象数组。</returns>
        public static mate_cate[] FromHttpJSONArray(NameValueCollection parameters)
        {
            string value = parameters["parameters"];
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            // The same "parameters" key carries a JSON array here; a single JSON object in it will
            // not parse as an array.
            return HelperRoutines.DeserializeFromJSONEx<mate_cate[]>(value);
        }

        #endregion
    }
}
