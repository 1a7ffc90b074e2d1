using System;
using System.Collections.Specialized;
using System.Data;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.Sql.Material
{
    /// <summary>
    /// 物料型号
    /// </summary>
    [Serializable]
    [ModelAttribute(TableName = TableName, Keys = "mt_id")]
    public partial class mate_type : MySqlModel<mate_type>
    {
        /// <summary>
        /// 表名。
        /// </summary>
        public const string TableName = "mate_type";

        /// <summary>
        /// 型号id
        /// </summary>
        public string mt_id { get; set; }
        /// <summary>
        /// 类别ID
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
        /// 单位
        /// </summary>
        public string manufact { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string spec { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string unit { get; set; }
        /// <summary>
        /// 重量单位
        /// </summary>
        public string meas_unit { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remarks { get; set; }

        /// <summary>
        /// 将 DataRow 对象转化为 mate_type 对象。
        /// </summary>
        /// <param name="row">DataRow 对象。</param>
        /// <returns>mate_type 对象。</returns>
        public static explicit operator mate_type(DataRow row)
        {
            // Columns map onto the string properties by the shared MySql conversion; every field
            // here is a string, including size and weight.
            return row.ToMySqlModel<mate_type>();
        }

        /// <summary>
        /// 验证该对象实例是否可以增加。
        /// </summary>
        public override bool CanInsert()
        {
            // Only mt_id, the key, and mt_cate are required; size, weight, spec, units and remarks
            // may all be empty.
            return !string.IsNullOrEmpty(mt_id) &&
                !string.IsNullOrEmpty(mt_cate);
        }

        /// <summary>
        /// 验证该对象实例是否可以更新。
        /// </summary>
        public override bool CanUpdate()
        {
            // Update and delete apply the insert rule, so deleting a type also needs mt_cate set,
            // not just the key mt_id.
            return CanInsert();
        }

        /// <summary>
        /// 验证该对象实例是否可以删除。
        /// </summary>
        public override bool CanDelete()
        {
            // Delete applies the same rule, so a type without mt_cate can be neither updated nor
            // deleted through this check.
            return CanInsert();
        }

        #region HTTP

        /// <summary>
        /// HTTP 解析 mate_type 对象。
        /// </summary>
        /// <param name="parameters">Http 参数集。</param>
        /// <returns>解析后的 mate_type 对象。</returns>
        public static mate_type FromHttpJSON(NameValueCollection parameters)
        {
            // The record arrives as JSON under the form key "parameters".
            string value = parameters["parameters"];
            if (string.IsNullOrEmpty(value))
            {
                // An absent or empty value returns null instead of an empty mate_type, so callers
                // must check before use.
                return null;
            }
            return HelperRoutines.DeserializeFromJSONEx<mate_type>(value);
        }

        /// <summary>
        /// HTTP 解析 mate_type 对象数组。
        /// </summary>
        /// <param name="parameters">Http 参数集。</param>
        /// <returns>解析后的 mate_type 对象数组。</returns>
        public static mate_type[] FromHttpJSONArray(NameValueCollection parameters)
        {
            string value = parameters["parameters"];
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            // The array form reads the same key; an absent or empty value returns null, and a
            // single JSON object will not parse as an array.
            return HelperRoutines.DeserializeFromJSONEx<mate_type[]>(value);
        }

        #endregion
    }
}
