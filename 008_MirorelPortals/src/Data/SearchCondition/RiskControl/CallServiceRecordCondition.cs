/*
 * Turns request parameters into a CallServiceRecordCondition for a paged, sorted, filtered search
 * of call-service records. FromNameValueCollection starts from an empty condition and reads the
 * paging and sort keys every DataSearchCondition carries. It then reads one key per filter
 * property, each holding a JSON-encoded FieldCondition. A key that is missing or empty leaves its
 * property unset, so a request that sends only ServiceName yields a condition with no other
 * filter.
 */
using System;
using System.Collections.Specialized;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.SearchCondition.RiskControl
{
    /// <summary>
    ///CallServiceRecord查询条件
    /// </summary>
    public class CallServiceRecordCondition : DataSearchCondition
    {
        /// <summary>
        /// 条件：SerialNo
        /// </summary>
        public FieldCondition<String> SerialNo { get; set; }

        /// <summary>
        /// 条件：ServiceName
        /// </summary>
        public FieldCondition<String> ServiceName { get; set; }

        /// <summary>
        /// 条件：Invoke
        /// </summary>
        public FieldCondition<String> Invoke { get; set; }

        /// <summary>
        /// 条件：Content
        /// </summary>
        public FieldCondition<String> Content { get; set; }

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
        public static new CallServiceRecordCondition FromNameValueCollection(NameValueCollection data)
        {
            var result = new CallServiceRecordCondition();
            // intVal is shared by both integer parses. Its value is copied only after a successful
            // TryParse, so a failed PageIndex parse cannot leak into PageSize.
            int intVal;

            #region 分页及排序参数

            var pageIndexStr = data["PageIndex"];
            // A value that is not a whole number, such as "2a", fails TryParse and PageIndex keeps
            // its default; "3" sets it to 3.
            if (!String.IsNullOrEmpty(pageIndexStr) && Int32.TryParse(pageIndexStr, out intVal)) result.PageIndex = intVal;

            var pageSizeStr = data["PageSize"];
            if (!String.IsNullOrEmpty(pageSizeStr) && Int32.TryParse(pageSizeStr, out intVal)) result.PageSize = intVal;

            var sortFieldsStr = data["SortFields"];
            // The whole SortField array comes from one JSON value and replaces whatever SortFields
            // held.
            if (!String.IsNullOrEmpty(sortFieldsStr)) result.SortFields = sortFieldsStr.DeserializeFromJSONEx<SortField[]>();

            #endregion

            #region 基本参数

            var serialNoStr = data["SerialNo"];
            // Each filter key carries a complete FieldCondition as JSON, with its compare pattern
            // and values, not a bare value. The emptiness check means a blank form field adds no
            // filter.
            if (!String.IsNullOrEmpty(serialNoStr)) result.SerialNo = serialNoStr.DeserializeFromJSONEx<FieldCondition<String>>();

            var serviceNameStr = data["ServiceName"];
            if (!String.IsNullOrEmpty(serviceNameStr)) result.ServiceName = serviceNameStr.DeserializeFromJSONEx<FieldCondition<String>>();

            var invokeStr = data["Invoke"];
            if (!String.IsNullOrEmpty(invokeStr)) result.Invoke = invokeStr.DeserializeFromJSONEx<FieldCondition<String>>();

            var contentStr = data["Content"];
            if (!String.IsNullOrEmpty(contentStr)) result.Content = contentStr.DeserializeFromJSONEx<FieldCondition<String>>();

            var startTimeStr = data["StartTime"];
            if (!String.IsNullOrEmpty(startTimeStr)) result.StartTime = startTimeStr.DeserializeFromJSONEx<FieldCondition<DateTime>>();

            var endTimeStr = data["EndTime"];
            if (!String.IsNullOrEmpty(endTimeStr)) result.EndTime = endTimeStr.DeserializeFromJSONEx<FieldCondition<DateTime>>();

            #endregion

            return result;
        }
    }
}
