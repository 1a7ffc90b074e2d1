/*
 * Builds a SpecialFaultCodeCondition from request parameters: the shared paging and sort settings
 * plus Type and Code filters. Each filter comes as a JSON-encoded FieldCondition under the key of
 * the same name. Keys that are missing or empty are skipped, leaving that part of the condition
 * unset.
 */
using System;
using System.Collections.Specialized;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.SearchCondition.RiskControl
{
    /// <summary>
    ///SpecialFaultCode查询条件
    /// </summary>
    public class SpecialFaultCodeCondition : DataSearchCondition
    {
        /// <summary>
        /// 条件：Type
        /// </summary>
        public FieldCondition<String> Type { get; set; }

        /// <summary>
        /// 条件：Code
        /// </summary>
        public FieldCondition<String> Code { get; set; }

        /// <summary>
        /// 从 NameValueCollection 创建查询条件实例
        /// </summary>
        /// <param name="data">客户端传过来的条件数据</param>
        /// <returns>查询条件实例</returns>
        public static new SpecialFaultCodeCondition FromNameValueCollection(NameValueCollection data)
        {
            var result = new SpecialFaultCodeCondition();
            int intVal;

            #region 分页及排序参数

            var pageIndexStr = data["PageIndex"];
            // PageIndex changes only when the text parses as an Int32; otherwise it keeps its
            // default.
            if (!String.IsNullOrEmpty(pageIndexStr) && Int32.TryParse(pageIndexStr, out intVal)) result.PageIndex = intVal;

            var pageSizeStr = data["PageSize"];
            if (!String.IsNullOrEmpty(pageSizeStr) && Int32.TryParse(pageSizeStr, out intVal)) result.PageSize = intVal;

            var sortFieldsStr = data["SortFields"];
            if (!String.IsNullOrEmpty(sortFieldsStr)) result.SortFields = sortFieldsStr.DeserializeFromJSONEx<SortField[]>();

            #endregion

            #region 基本参数

            var typeStr = data["Type"];
            // Type and Code are read independently, so sending only Code yields a condition whose
            // Type stays unset.
            if (!String.IsNullOrEmpty(typeStr)) result.Type = typeStr.DeserializeFromJSONEx<FieldCondition<String>>();

            var codeStr = data["Code"];
            if (!String.IsNullOrEmpty(codeStr)) result.Code = codeStr.DeserializeFromJSONEx<FieldCondition<String>>();

            #endregion

            return result;
        }
    }
}
