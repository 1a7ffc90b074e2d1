using System;
using System.Collections.Specialized;
using System.Data;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.Sql.Material
{
    /// <summary>
    /// 物料父子映射表
    /// </summary>
    [Serializable]
    [ModelAttribute(TableName = TableName, Keys = "p_mate,c_mate")]
    public class mate_map : MySqlModel<mate_map>
    {
        /// <summary>
        /// 表名。
        /// </summary>
        public const string TableName = "mate_map";

        /// <summary>
        /// 父物料编码
        /// </summary>
        public string p_mate { get; set; }
        /// <summary>
        /// 子物料编码
        /// </summary>
        public string c_mate { get; set; }

        /// <summary>
        /// 将 DataRow 对象转化为 mate_map 对象。
        /// </summary>
        /// <param name="row">DataRow 对象。</param>
        /// <returns>mate_map 对象。</returns>
        public static explicit operator mate_map(DataRow row)
        {
            // The row is converted by the shared MySql model mapping into both key columns.
            return row.ToMySqlModel<mate_map>();
        }

        /// <summary>
        /// 验证该对象实例是否可以增加。
        /// </summary>
        public override bool CanInsert()
        {
            // Both halves of the composite key p_mate,c_mate must be present; a mapping with
            // either side empty is rejected.
            return !string.IsNullOrEmpty(p_mate) &&
                !string.IsNullOrEmpty(c_mate);
        }

        /// <summary>
        /// 验证该对象实例是否可以更新。
        /// </summary>
        public override bool CanUpdate()
        {
            // Update and delete reuse the insert rule, so both keys are needed for every
            // operation.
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
        /// HTTP 解析 mate_map 对象。
        /// </summary>
        /// <param name="parameters">Http 参数集。</param>
        /// <returns>解析后的 mate_map 对象。</returns>
        public static mate_map FromHttpJSON(NameValueCollection parameters)
        {
            // The record arrives as JSON under the form key "parameters"; empty gives null.
            string value = parameters["parameters"];
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            return HelperRoutines.DeserializeFromJSONEx<mate_map>(value);
        }

        /// <summary>
        /// HTTP 解析 mate_map 对象数组。
        /// </summary>
        /// <param name="parameters">Http 参数集。</param>
        /// <returns>解析后的 mate_map 对象数组。</returns>
        public static mate_map[] FromHttpJSONArray(NameValueCollection parameters)
        {
            string value = parameters["parameters"];
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            // The value must hold a JSON array; an absent key yields null, not an empty array.
            return HelperRoutines.DeserializeFromJSONEx<mate_map[]>(value);
        }

        #endregion
    }
}
