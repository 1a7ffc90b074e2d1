/*
 * Filter for white list searches, built from name/value pairs by FromNameValueCollection. Paging
 * is parsed as integers. SortFields, Type and Code are deserialized from JSON by HelperRoutines. A
 * missing or empty entry leaves its property at the constructor's value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.SearchCondition.RiskControl
{
    public class WhiteListCondition : DataSearchCondition
    {
        public FieldCondition<string> Type { get; set; }

        public FieldCondition<string> Code { get; set; }
         
        /// <summary>
        /// data must not be null. A non-numeric paging value is skipped, while malformed JSON is
        /// passed to DeserializeFromJSONEx unguarded.
        /// </summary>
        public static WhiteListCondition FromNameValueCollection(NameValueCollection data)
        {
            WhiteListCondition ret = new WhiteListCondition();
            int tmpInt;

            string str = data["PageIndex"];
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
                ret.Type = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(str);
            }
            str = data["Code"];
            if (!string.IsNullOrEmpty(str))
            {
                ret.Code = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(str);
            }
            return ret;
        }
    }
}
