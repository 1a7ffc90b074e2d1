/*
 * Carries a profile search condition across a NameValueCollection and back.
 * FromNameValueCollection turns integer text into paging values and JSON text into the sort array
 * and each field condition. ToNameValueCollection does the reverse under the same keys. StartTime
 * and EndTime are DateTime conditions and the rest are string conditions, and Culture travels
 * under the key "_Culture". Paging and sort entries are always written, and filters are written
 * only when set.
 */
using System;
using System.Collections.Specialized;

using Mirorel;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals
{
    /// <summary>
    /// Eleven optional filters; a null filter means its field plays no part in the condition and is
    /// left out of the collection.
    /// </summary>
    public class ProfileCondition : DataSearchCondition
    {
        public FieldCondition<string> SerialNo { get; set; }
        public FieldCondition<string> Name { get; set; }
        public FieldCondition<string> Description { get; set; }
        public FieldCondition<string> Parent { get; set; }
        public FieldCondition<string> Type { get; set; }
        public FieldCondition<string> Product { get; set; }
        public FieldCondition<string> Model { get; set; }
        /// <summary>
        /// Culture is mapped to the "_Culture" key in both methods; changing one side without the
        /// other makes the culture filter vanish on a round trip.
        /// </summary>
        public FieldCondition<string> Culture { get; set; }
        public FieldCondition<string> Mode { get; set; }
        /// <summary>
        /// StartTime and EndTime are separate DateTime conditions, each read and written under its
        /// own key.
        /// </summary>
        public FieldCondition<DateTime> StartTime { get; set; }
        public FieldCondition<DateTime> EndTime { get; set; }

        /// <summary>
        /// Returns a new condition even for an empty collection; absent or empty keys leave their
        /// properties unset, and paging text such as "1.5" fails int.TryParse and is skipped.
        /// </summary>
        public static ProfileCondition FromNameValueCollection(NameValueCollection data)
        {
           ProfileCondition condition = new ProfileCondition();

            { int value; string item = data["PageIndex"]; if (!string.IsNullOrEmpty(item) && int.TryParse(item, out value)) { condition.PageIndex = value; } }
            { int value; string item = data["PageSize"]; if (!string.IsNullOrEmpty(item) && int.TryParse(item, out value)) { condition.PageSize = value; } }
            { string item = data["SortFields"]; if (!string.IsNullOrEmpty(item)) { condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(item); } }

            { string item = data["SerialNo"]; if (!string.IsNullOrEmpty(item)) { condition.SerialNo = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Name"]; if (!string.IsNullOrEmpty(item)) { condition.Name = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Description"]; if (!string.IsNullOrEmpty(item)) { condition.Description = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Parent"]; if (!string.IsNullOrEmpty(item)) { condition.Parent = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Type"]; if (!string.IsNullOrEmpty(item)) { condition.Type = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Product"]; if (!string.IsNullOrEmpty(item)) { condition.Product = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Model"]; if (!string.IsNullOrEmpty(item)) { condition.Model = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["_Culture"]; if (!string.IsNullOrEmpty(item)) { condition.Culture = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Mode"]; if (!string.IsNullOrEmpty(item)) { condition.Mode = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["StartTime"]; if (!string.IsNullOrEmpty(item)) { condition.StartTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(item); } }
            { string item = data["EndTime"]; if (!string.IsNullOrEmpty(item)) { condition.EndTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(item); } }

            // Any filter whose key was missing stays null, which ToNameValueCollection then omits.
            return condition;
        }

        public NameValueCollection ToNameValueCollection()
        {
            NameValueCollection parameters = new NameValueCollection();

            // Values of zero or below are written as "0": PageIndex 3 yields "3", and PageIndex -2
            // yields "0".
            if (this.PageIndex <= 0)
            {
                parameters.Add("PageIndex", "0");
            }
            else
            {
                parameters.Add("PageIndex", this.PageIndex.ToString());
            }

            // PageSize is written under the same rule, so a negative size is never emitted.
            if (this.PageSize <= 0)
            {
                parameters.Add("PageSize", "0");
            }
            else
            {
                parameters.Add("PageSize", this.PageSize.ToString());
            }


            // Three cases keep null, empty and filled sort arrays distinguishable in the text:
            // "null", "[]", or the serialized array.
            if (this.SortFields == null)
            {
                parameters.Add("SortFields", "null");
            }
            else if (this.SortFields.Length == 0)
            {
                parameters.Add("SortFields", "[]");
            }
            else
            {
                parameters.Add("SortFields", this.SortFields.SerializeToJSONEx(true));
            }

            // Each filter below is added only when non-null, in declaration order; a filter reset
            // to null drops its key entirely.
            if (this.SerialNo != null)
            {
                parameters.Add("SerialNo", this.SerialNo.SerializeToJSONEx(true));
            }

            if (this.Name != null)
            {
                parameters.Add("Name", this.Name.SerializeToJSONEx(true));
            }

            if (this.Description != null)
            {
                parameters.Add("Description", this.Description.SerializeToJSONEx(true));
            }

            if (this.Parent != null)
            {
                parameters.Add("Parent", this.Parent.SerializeToJSONEx(true));
            }

            if (this.Type != null)
            {
                parameters.Add("Type", this.Type.SerializeToJSONEx(true));
            }

            if (this.Product != null)
            {
                parameters.Add("Product", this.Product.SerializeToJSONEx(true));
            }

            if (this.Model != null)
            {
                parameters.Add("Model", this.Model.SerializeToJSONEx(true));
            }

            // The key must stay "_Culture" to match FromNameValueCollection.
            if (this.Culture != null)
            {
                parameters.Add("_Culture", this.Culture.SerializeToJSONEx(true));
            }

            if (this.Mode != null)
            {
                parameters.Add("Mode", this.Mode.SerializeToJSONEx(true));
            }

            if (this.StartTime != null)
            {
                // StartTime and EndTime are serialized from FieldCondition<DateTime>, the same
                // type used when reading them back.
                parameters.Add("StartTime", this.StartTime.SerializeToJSONEx(true));
            }

            if (this.EndTime != null)
            {
                parameters.Add("EndTime", this.EndTime.SerializeToJSONEx(true));
            }

            // Every key written here is one that FromNameValueCollection looks up.
            return parameters;
        }
    }

}
