/*
 * Converts posted request parameters into an UpgradeRecordCondition used to page, sort and filter
 * upgrade records. The static factory reads PageIndex and PageSize as integers and SortFields as a
 * JSON array. It then reads each filter property as a JSON FieldCondition from the key sharing its
 * name; these are string-typed except the two DateTime bounds. Every key is optional: a missing or
 * empty value leaves its property as it was after construction.
 */
using System;
using System.Collections.Specialized;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.SearchCondition
{
    /// <summary>
    ///UpgradeRecord查询条件
    /// </summary>
    public class UpgradeRecordCondition : DataSearchCondition
    {
        /// <summary>
        /// 条件：Type
        /// </summary>
        public FieldCondition<String> Type { get; set; }

        /// <summary>
        /// 条件：Mode
        /// </summary>
        public FieldCondition<String> Mode { get; set; }

        /// <summary>
        /// 条件：PackageCode
        /// </summary>
        public FieldCondition<String> PackageCode { get; set; }

        /// <summary>
        /// 条件：SNo
        /// </summary>
        public FieldCondition<String> SNo { get; set; }

        /// <summary>
        /// 条件：StartTime
        /// </summary>
        public FieldCondition<DateTime> StartTime { get; set; }

        /// <summary>
        /// 条件：EndTime
        /// </summary>
        public FieldCondition<DateTime> EndTime { get; set; }

        /// <summary>
        /// 从 NameValueCollection 创建查询条件实例
        /// </summary>
        /// <param name="data">客户端传过来的条件数据</param>
        /// <returns>查询条件实例</returns>
        public static new UpgradeRecordCondition FromNameValueCollection(NameValueCollection data)
        {
            var result = new UpgradeRecordCondition();
            // intVal receives each TryParse result and is copied to the condition only when
            // parsing succeeds.
            int intVal;

            #region 分页及排序参数

            var pageIndexStr = data["PageIndex"];
            if (!String.IsNullOrEmpty(pageIndexStr) && Int32.TryParse(pageIndexStr, out intVal)) result.PageIndex = intVal;

            var pageSizeStr = data["PageSize"];
            // A PageSize of "0" or "-5" parses and is assigned as-is; no range check happens here.
            if (!String.IsNullOrEmpty(pageSizeStr) && Int32.TryParse(pageSizeStr, out intVal)) result.PageSize = intVal;

            var sortFieldsStr = data["SortFields"];
            if (!String.IsNullOrEmpty(sortFieldsStr)) result.SortFields = sortFieldsStr.DeserializeFromJSONEx<SortField[]>();

            #endregion

            #region 基本参数

            var typeStr = data["Type"];
            if (!String.IsNullOrEmpty(typeStr)) result.Type = typeStr.DeserializeFromJSONEx<FieldCondition<String>>();

            var modeStr = data["Mode"];
            if (!String.IsNullOrEmpty(modeStr)) result.Mode = modeStr.DeserializeFromJSONEx<FieldCondition<String>>();

            var packageCodeStr = data["PackageCode"];
            // PackageCode is matched through its own FieldCondition, so the compare pattern is
            // chosen by the client, not fixed here.
            if (!String.IsNullOrEmpty(packageCodeStr)) result.PackageCode = packageCodeStr.DeserializeFromJSONEx<FieldCondition<String>>();

            var sNoStr = data["SNo"];
            if (!String.IsNullOrEmpty(sNoStr)) result.SNo = sNoStr.DeserializeFromJSONEx<FieldCondition<String>>();

            var startTimeStr = data["StartTime"];
            // StartTime and EndTime are read independently; either may be sent without the other.
            if (!String.IsNullOrEmpty(startTimeStr)) result.StartTime = startTimeStr.DeserializeFromJSONEx<FieldCondition<DateTime>>();

            var endTimeStr = data["EndTime"];
            if (!String.IsNullOrEmpty(endTimeStr)) result.EndTime = endTimeStr.DeserializeFromJSONEx<FieldCondition<DateTime>>();

            #endregion

            return result;
        }
    }
}
