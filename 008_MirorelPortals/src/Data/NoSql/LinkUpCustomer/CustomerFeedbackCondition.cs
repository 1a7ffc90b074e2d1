/*
 * Builds a paged, sortable search filter for customer feedback from request-style name/value
 * pairs. Paging values arrive as plain integers. SortFields and every field filter arrive as JSON
 * text, which HelperRoutines.DeserializeFromJSONEx turns into SortField[] or FieldCondition
 * objects. A key that is absent or empty leaves its property at the value it had after
 * construction, so a caller can tell an unset filter from a set one.
 */
using System;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.LinkUpCustomer
{
    public class CustomerFeedbackCondition : DataSearchCondition
    {
        public Mirorel.Enterprise.Data.FieldCondition<string> sno { get; set; }
        public Mirorel.Enterprise.Data.FieldCondition<int> type { get; set; }
        public Mirorel.Enterprise.Data.FieldCondition<int> backType { get; set; }
        public Mirorel.Enterprise.Data.FieldCondition<string> model { get; set; }
        public Mirorel.Enterprise.Data.FieldCondition<DateTime> startTime { get; set; }
        public Mirorel.Enterprise.Data.FieldCondition<DateTime> endTime { get; set; }
        public Mirorel.Enterprise.Data.FieldCondition<string> contact { get; set; }
        public Mirorel.Enterprise.Data.FieldCondition<string> appVer { get; set; }
        public Mirorel.Enterprise.Data.FieldCondition<int> state { get; set; }
        /// <summary>
        /// Each known key is read on its own, so the order of keys in the collection and any extra
        /// unknown keys make no difference. A JSON value that fails to deserialize is not caught
        /// here.
        /// </summary>
        public static CustomerFeedbackCondition FromNameValueCollection(System.Collections.Specialized.NameValueCollection data)
        {
            CustomerFeedbackCondition result = new CustomerFeedbackCondition();
            // One scratch integer serves both paging parses, and it is read only after TryParse
            // succeeds.
            int v;
            string str = data["PageIndex"];
            // A value such as "3" sets PageIndex to 3, while "abc" leaves PageIndex as constructed
            // and raises no error.
            if (!string.IsNullOrEmpty(str) && int.TryParse(str, out v))
            {
                result.PageIndex = v;
            }
            str = data["PageSize"];
            if (!string.IsNullOrEmpty(str) && int.TryParse(str, out v))
            {
                result.PageSize = v;
            }
            str = data["SortFields"];
            if (!string.IsNullOrEmpty(str))
            {
                // The sort order comes as one JSON array of SortField, not as separate keys.
                result.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(str);
            }
            str = data["sno"];
            if (!string.IsNullOrEmpty(str))
            {
                // From here on each key carries a whole FieldCondition as JSON, not a bare value
                // to compare against.
                result.sno = HelperRoutines.DeserializeFromJSONEx<Mirorel.Enterprise.Data.FieldCondition<string>>(str);
            }

            str = data["type"];
            if (!string.IsNullOrEmpty(str))
            {
                result.type = HelperRoutines.DeserializeFromJSONEx<Mirorel.Enterprise.Data.FieldCondition<int>>(str);
            }

            str = data["backType"];
            if (!string.IsNullOrEmpty(str))
            {
                result.backType = HelperRoutines.DeserializeFromJSONEx<Mirorel.Enterprise.Data.FieldCondition<int>>(str);
            }
            str = data["model"];
            if (!string.IsNullOrEmpty(str))
            {
                result.model = HelperRoutines.DeserializeFromJSONEx<Mirorel.Enterprise.Data.FieldCondition<string>>(str);
            }
            str = data["state"];
            if (!string.IsNullOrEmpty(str))
            {
                result.state = HelperRoutines.DeserializeFromJSONEx<Mirorel.Enterprise.Data.FieldCondition<int>>(str);
            }

            str = data["startTime"];
            if (!string.IsNullOrEmpty(str))
            {
                result.startTime = HelperRoutines.DeserializeFromJSONEx<Mirorel.Enterprise.Data.FieldCondition<DateTime>>(str);
            }
            str = data["endTime"];
            if (!string.IsNullOrEmpty(str))
            {
                result.endTime = HelperRoutines.DeserializeFromJSONEx<Mirorel.Enterprise.Data.FieldCondition<DateTime>>(str);
            }
            str = data["contact"];
            if (!string.IsNullOrEmpty(str))
            {
                result.contact = HelperRoutines.DeserializeFromJSONEx<Mirorel.Enterprise.Data.FieldCondition<string>>(str);
            }
            str = data["appVer"];
            if (!string.IsNullOrEmpty(str))
            {
                result.appVer = HelperRoutines.DeserializeFromJSONEx<Mirorel.Enterprise.Data.FieldCondition<string>>(str);
            }
            return result;
        }
    }
}
