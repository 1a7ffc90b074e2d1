/*
 * Filter for device operation record searches, built from request-style name/value pairs by
 * FromNameValueCollection. PageIndex and PageSize are parsed as integers. SortFields and every
 * filter property must hold JSON text, which HelperRoutines deserializes. A missing or empty entry
 * leaves its property at the value the constructor gave it, so only supplied filters are set.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.SearchCondition.RiskControl
{
    public class DeviceOperationRecordCondition : DataSearchCondition
    {
       
        public FieldCondition<string> Type { get; set; }

        public FieldCondition<string> SNo { get; set; }
       
        public FieldCondition<DateTime> StartTime { get; set; }
         
        public FieldCondition<DateTime> EndTime { get; set; }

        public FieldCondition<bool> IsSend { get; set; }
       
        /// <summary>
        /// data must not be null, because its indexer is used directly. Nothing here catches
        /// exceptions, so whatever DeserializeFromJSONEx does with malformed JSON reaches the
        /// caller.
        /// </summary>
        public static DeviceOperationRecordCondition FromNameValueCollection(NameValueCollection data)
        {
            DeviceOperationRecordCondition ret = new DeviceOperationRecordCondition();
            int tmpInt;

            string str = data["PageIndex"];
            // A non-numeric value keeps the existing PageIndex instead of failing. The same holds
            // for PageSize below.
            if (!string.IsNullOrEmpty(str) && int.TryParse(str, out tmpInt))
            {
                ret.PageIndex = tmpInt;
            }

            str = data["PageSize"];
            if (!string.IsNullOrEmpty(str) && int.TryParse(str, out tmpInt))
            {
                ret.PageSize = tmpInt;
            }

            str = data["SortFields"];
            if (!string.IsNullOrEmpty(str))
            {
                ret.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(str);
            }
           
            str = data["Type"];
            if (!string.IsNullOrEmpty(str))
            {
                // The text must deserialize as a FieldCondition<string>, not as a bare string
                // value.
                ret.Type = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(str);
            }
            str = data["SNo"];
            if (!string.IsNullOrEmpty(str))
            {
                ret.SNo = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(str);
            }
            str = data["StartTime"];
            if (!string.IsNullOrEmpty(str))
            {
                // StartTime and EndTime are separate entries, each its own
                // FieldCondition<DateTime>.
                ret.StartTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(str);
            }
            str = data["EndTime"];
            if (!string.IsNullOrEmpty(str))
            {
                ret.EndTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(str);
            }
            str = data["IsSend"];
            if (!string.IsNullOrEmpty(str))
            {
                // IsSend must be JSON for a FieldCondition<bool>.
                ret.IsSend = HelperRoutines.DeserializeFromJSONEx<FieldCondition<bool>>(str);
            }
            return ret;
        }
    }
}
