/*
 * Builds a ValueGroupCondition search filter from a NameValueCollection. PageIndex and PageSize
 * are parsed as integers, while SortFields and the Type, Name, Code and GroupValue conditions are
 * handed to HelperRoutines as JSON. Each key is read on its own, and a missing or empty one leaves
 * its property at the default.
 */
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals
{
    public class ValueGroupCondition:DataSearchCondition
    {
        public FieldCondition<string> Type { get; set; }

        public FieldCondition<string> Name { get; set; }

        public FieldCondition<string> Code { get; set; }

        public FieldCondition<string> GroupValue { get; set; }


        public static ValueGroupCondition FromNameValueCollection(System.Collections.Specialized.NameValueCollection data)
        {

            var condition = new ValueGroupCondition();

            int val;

            // A non-numeric or out-of-range value such as "abc" or "3000000000" fails int.TryParse
            // and is skipped without error. A key repeated in the collection arrives comma-joined
            // and fails the same way.
            string text = data["PageIndex"];
            if (!string.IsNullOrEmpty(text))
            {
                if (int.TryParse(text, out val))
                {
                    condition.PageIndex = val;
                }
            }

            text = data["PageSize"];
            if (!string.IsNullOrEmpty(text))
            {
                if (int.TryParse(text, out val))
                {
                    condition.PageSize = val;
                }
            }

            text = data["SortFields"];
            if (!string.IsNullOrEmpty(text))
            {
                condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(text);
            }

            text = data["Type"];
            if (!string.IsNullOrEmpty(text))
            {
                condition.Type = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text);
            }

            text = data["Name"];
            if (!string.IsNullOrEmpty(text))
            {
                condition.Name = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text);
            }

            text = data["Code"];
            if (!string.IsNullOrEmpty(text))
            {
                condition.Code = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text);
            }

            // GroupValue is read from the key of the same name, as are the other conditions here.
            text = data["GroupValue"];
            if (!string.IsNullOrEmpty(text))
            {
                condition.GroupValue = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text);
            }

            return condition;
        }
    }

}
