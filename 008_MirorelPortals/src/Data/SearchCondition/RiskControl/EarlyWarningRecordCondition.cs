/*
 * Builds an EarlyWarningRecordCondition from request parameters for a paged, sorted search of
 * early-warning records. Paging and sort keys are read first, then one filter per property from
 * the key of the same name, whose value is a JSON-encoded FieldCondition. Keys that are absent or
 * empty leave the matching property unset, so the caller gets only the filters the client actually
 * sent.
 */
using System;
using System.Collections.Specialized;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.SearchCondition.RiskControl
{
    /// <summary>
    ///EarlyWarningRecord查询条件
    /// </summary>
    public class EarlyWarningRecordCondition : DataSearchCondition
    {
        /// <summary>
        /// 条件：Type
        /// </summary>
        public FieldCondition<String> Type { get; set; }

        /// <summary>
        /// 条件：SNo
        /// </summary>
        public FieldCondition<String> SNo { get; set; }

        /// <summary>
        /// 条件：NeedNotification
        /// </summary>
        public FieldCondition<Boolean> NeedNotification { get; set; }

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
        public static new EarlyWarningRecordCondition FromNameValueCollection(NameValueCollection data)
        {
            var result = new EarlyWarningRecordCondition();
            int intVal;

            #region 分页及排序参数

            var pageIndexStr = data["PageIndex"];
            if (!String.IsNullOrEmpty(pageIndexStr) && Int32.TryParse(pageIndexStr, out intVal)) result.PageIndex = intVal;

            var pageSizeStr = data["PageSize"];
            // PageSize is set only when the text parses as an Int32. "20" sets 20, while "x"
            // leaves the default.
            if (!String.IsNullOrEmpty(pageSizeStr) && Int32.TryParse(pageSizeStr, out intVal)) result.PageSize = intVal;

            var sortFieldsStr = data["SortFields"];
            if (!String.IsNullOrEmpty(sortFieldsStr)) result.SortFields = sortFieldsStr.DeserializeFromJSONEx<SortField[]>();

            #endregion

            #region 基本参数

            var typeStr = data["Type"];
            if (!String.IsNullOrEmpty(typeStr)) result.Type = typeStr.DeserializeFromJSONEx<FieldCondition<String>>();

            var sNoStr = data["SNo"];
            if (!String.IsNullOrEmpty(sNoStr)) result.SNo = sNoStr.DeserializeFromJSONEx<FieldCondition<String>>();

            var needNotificationStr = data["NeedNotification"];
            // NeedNotification is deserialized into FieldCondition<Boolean>, unlike the string
            // filters around it.
            if (!String.IsNullOrEmpty(needNotificationStr)) result.NeedNotification = needNotificationStr.DeserializeFromJSONEx<FieldCondition<Boolean>>();

            var startTimeStr = data["StartTime"];
            // StartTime and EndTime are separate FieldCondition<DateTime> values. Nothing here
            // checks that one precedes the other, so any range rule lies with the caller or the
            // query.
            if (!String.IsNullOrEmpty(startTimeStr)) result.StartTime = startTimeStr.DeserializeFromJSONEx<FieldCondition<DateTime>>();

            var endTimeStr = data["EndTime"];
            if (!String.IsNullOrEmpty(endTimeStr)) result.EndTime = endTimeStr.DeserializeFromJSONEx<FieldCondition<DateTime>>();

            #endregion

            return result;
        }
    }
}
