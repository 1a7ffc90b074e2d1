/*
 * Builds a CategoryCondition search filter from a NameValueCollection, such as query-string or
 * form values. The paging keys are parsed as integers, and the other keys are handed to
 * HelperRoutines as JSON. A key that is missing or empty leaves its property at its default.
 */
using System.Collections.Specialized;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals
{
    public class CategoryCondition : DataSearchCondition
    {
        public FieldCondition<string> name { get; set; }

        public FieldCondition<string> Group { get; set; }

        public static CategoryCondition FromNameValueCollection(NameValueCollection data)
        {

            var condition = new CategoryCondition();

            int val;

            // A key given twice comes back from the collection joined by a comma, for example
            // "1,2". That text fails int.TryParse, so PageIndex stays unchanged, as it does for
            // any non-number.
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

            text = data["name"];
            if (!string.IsNullOrEmpty(text))
            {
                condition.name = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text);
            }

            text = data["Group"];
            if (!string.IsNullOrEmpty(text))
            {
                condition.Group = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text);
            }
            return condition;

        }
    }

}
