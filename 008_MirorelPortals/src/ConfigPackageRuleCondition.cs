/*
 * Turns an HTTP-style name/value collection into a search condition for config package rules.
 * PageIndex and PageSize are parsed as integers. SortFields and the Type, Name, Code and Status
 * filters are each passed as text to HelperRoutines.DeserializeFromJSONEx. A key that is missing
 * or empty leaves its property untouched.
 */
using System;
using System.Collections.Specialized;

using Mirorel.Enterprise.Data;
using Mirorel.Enterprise;

namespace Mirorel.Portals
{
    /// <summary>
    /// Paging and sort order come from DataSearchCondition. The four filters here stay null unless
    /// the matching key carries a value.
    /// </summary>
    public class ConfigPackageRuleCondition : DataSearchCondition
    {
        public FieldCondition<string> Type
        {
            get;
            set;
        }

        public FieldCondition<string> Name
        {
            get;
            set;
        }

        public FieldCondition<string> Code
        {
            get;
            set;
        }

        public FieldCondition<string> Status
        {
            get;
            set;
        }

        /// <summary>
        /// For example, PageIndex "2" sets PageIndex to 2. "abc" fails int.TryParse and leaves
        /// PageIndex as the constructor set it.
        /// </summary>
        public static ConfigPackageRuleCondition FromNameValueCollection(NameValueCollection data)
        {
            ConfigPackageRuleCondition condition = new ConfigPackageRuleCondition();

            int i;

            string strValue = data["PageIndex"];
            if (!string.IsNullOrEmpty(strValue) && int.TryParse(strValue, out i))
            {
                condition.PageIndex = i;
            }

            strValue = data["PageSize"];
            if (!string.IsNullOrEmpty(strValue) && int.TryParse(strValue, out i))
            {
                condition.PageSize = i;
            }

            strValue = data["SortFields"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(strValue);
            }

            strValue = data["Type"];
            if (!string.IsNullOrEmpty(strValue))
            {
                // Each filter arrives as a whole serialized FieldCondition<string>, not as the
                // bare value to match. Name, Code and Status below follow the same pattern.
                condition.Type = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(strValue);
            }

            strValue = data["Name"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.Name = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(strValue);
            }

            strValue = data["Code"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.Code = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(strValue);
            }

            strValue = data["Status"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.Status = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(strValue);
            }

            return condition;
        }

    }
}
