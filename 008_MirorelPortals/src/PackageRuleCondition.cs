/*
 * Builds a PackageRuleCondition search filter from a NameValueCollection. PageIndex and PageSize
 * are parsed as integers. SortFields and each field condition are passed to HelperRoutines as
 * JSON, with the two time conditions read as FieldCondition<DateTime>. A missing or empty key, or
 * a paging value that fails int.TryParse, leaves that property at its default.
 */
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals
{
    public class PackageRuleCondition : DataSearchCondition
    {
        public FieldCondition<string> Type { get; set; }

        public FieldCondition<string> Name { get; set; }

        public FieldCondition<string> Code { get; set; }

        /// <summary>
        /// Filled from the key "PackageRulePackageRanges.Code", not from a key named after the
        /// property.
        /// </summary>
        public FieldCondition<string> PackageRange { get; set; }

        /// <summary>
        /// Filled from the key "PackageRuleProfileRanges.Value", not from "ProfileRange".
        /// </summary>
        public FieldCondition<string> ProfileRange { get; set; }

        public FieldCondition<string> Status { get; set; }

        /// <summary>
        /// Its JSON is deserialized with DateTime as the value type rather than string, the same as
        /// EffectEndTime.
        /// </summary>
        public FieldCondition<System.DateTime> EffectStartTime { get; set; }

        public FieldCondition<System.DateTime> EffectEndTime { get; set; }

        public FieldCondition<string> DemandBusinessType { get; set; }


        public static PackageRuleCondition FromNameValueCollection(System.Collections.Specialized.NameValueCollection data)
        {

            var condition = new PackageRuleCondition();

            int val;

            // A key sent twice arrives joined with a comma, for example "2,3". That fails
            // int.TryParse and leaves PageIndex at its default.
            string key = "PageIndex";
            string text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                if (int.TryParse(text, out val))
                {
                    condition.PageIndex = val;
                }
            }

            key = "PageSize";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                if (int.TryParse(text, out val))
                {
                    condition.PageSize = val;
                }
            }

            key = "SortFields";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(text);
            }
            key = "Type";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                // Type, Name, Code, Status, the two time conditions and DemandBusinessType use
                // keys equal to their property names. Renaming one of these properties therefore
                // does not change the key read here.
                condition.Type = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text); 
            }
            key = "Name";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                condition.Name = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text); 
            }
            key = "Code";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                condition.Code = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text); 
            }
            // Dotted key names are looked up as literal strings; the collection does not split
            // them into a nested path.
            key = "PackageRulePackageRanges.Code";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                condition.PackageRange = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text);
            }
            key = "PackageRuleProfileRanges.Value";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                condition.ProfileRange = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text);
            }
            key = "Status";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                condition.Status = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text);
            }
            key = "EffectStartTime";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                condition.EffectStartTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<System.DateTime>>(text);
            }
            key = "EffectEndTime";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                condition.EffectEndTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<System.DateTime>>(text);
            }
            key = "DemandBusinessType";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                condition.DemandBusinessType = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text);
            }
            return condition;
        }
    }

}
