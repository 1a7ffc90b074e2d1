/*
 * Converts a package search condition to and from a NameValueCollection of strings, the form in
 * which it can travel as form or query parameters. FromNameValueCollection reads the paging values
 * as plain integers. It reads every other entry, the sort list and each field condition, as JSON
 * text. ToNameValueCollection writes them back under the same keys, so the two methods must agree
 * on key names, including "_Culture" and "_Url", which differ from their property names. Paging
 * and sort entries are always written, while a field condition is written only when it is set.
 */
using System;
using System.Collections.Specialized;

using Mirorel;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals
{
    /// <summary>
    /// Each property is one optional filter, and null means no filter on that field; both
    /// conversion methods skip null filters instead of writing or expecting a value.
    /// </summary>
    public class PackageCondition : DataSearchCondition
    {
        public FieldCondition<string> Name { get; set; }
        public FieldCondition<string> Version { get; set; }
        /// <summary>
        /// Culture is read and written under the key "_Culture", not "Culture"; renaming the key on
        /// one side alone makes this filter disappear on a round trip.
        /// </summary>
        public FieldCondition<string> Culture { get; set; }
        public FieldCondition<string> PackageCode { get; set; }
        public FieldCondition<string> Status { get; set; }
        /// <summary>
        /// Time is the only DateTime filter here, so it is read with FieldCondition&lt;DateTime&gt;
        /// rather than the string form used by its neighbours.
        /// </summary>
        public FieldCondition<DateTime> Time { get; set; }
        /// <summary>
        /// Url is read and written under "_Url", which likewise must match in both methods.
        /// </summary>
        public FieldCondition<string> Url { get; set; }
        public FieldCondition<string> Package { get; set; }
        public FieldCondition<string> Category { get; set; }
        /// <summary>
        /// VerNum is the only integer filter and is read back as FieldCondition&lt;int&gt;.
        /// </summary>
        public FieldCondition<int> VerNum { get; set; }

        /// <summary>
        /// Always returns a new condition, even for an empty collection; a key that is missing or
        /// holds an empty string leaves its property as the new instance has it.
        /// </summary>
        public static PackageCondition FromNameValueCollection(NameValueCollection data)
        {
           // Each braced block reads one key into its own locals, so item and value can be reused;
           // paging text such as "abc" fails int.TryParse and is skipped without an exception.
           PackageCondition condition = new PackageCondition();

            { int value; string item = data["PageIndex"]; if (!string.IsNullOrEmpty(item) && int.TryParse(item, out value)) { condition.PageIndex = value; } }
            { int value; string item = data["PageSize"]; if (!string.IsNullOrEmpty(item) && int.TryParse(item, out value)) { condition.PageSize = value; } }
            { string item = data["SortFields"]; if (!string.IsNullOrEmpty(item)) { condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(item); } }

            { string item = data["Name"]; if (!string.IsNullOrEmpty(item)) { condition.Name = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Version"]; if (!string.IsNullOrEmpty(item)) { condition.Version = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["_Culture"]; if (!string.IsNullOrEmpty(item)) { condition.Culture = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["PackageCode"]; if (!string.IsNullOrEmpty(item)) { condition.PackageCode = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Status"]; if (!string.IsNullOrEmpty(item)) { condition.Status = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Time"]; if (!string.IsNullOrEmpty(item)) { condition.Time = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(item); } }
            { string item = data["_Url"]; if (!string.IsNullOrEmpty(item)) {  condition.Url = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Package"]; if (!string.IsNullOrEmpty(item)) { condition.Package = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Category"]; if (!string.IsNullOrEmpty(item)) { condition.Category = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["VerNum"]; if (!string.IsNullOrEmpty(item)) { condition.VerNum = HelperRoutines.DeserializeFromJSONEx<FieldCondition<int>>(item); } }

            return condition;
        }

        public NameValueCollection ToNameValueCollection()
        {
            NameValueCollection parameters = new NameValueCollection();

            // A PageIndex of zero or less is written as "0", so -3 becomes "0" and reads back as
            // 0, while 5 is written as "5".
            if (this.PageIndex <= 0)
            {
                parameters.Add("PageIndex", "0");
            }
            else
            {
                parameters.Add("PageIndex", this.PageIndex.ToString());
            }

            // PageSize follows the same rule, so a negative size is written as "0".
            if (this.PageSize <= 0)
            {
                parameters.Add("PageSize", "0");
            }
            else
            {
                parameters.Add("PageSize", this.PageSize.ToString());
            }


            // SortFields is always emitted in one of three forms: the literal "null" for no array,
            // "[]" for an empty one, or serialized JSON; each is non-empty, so
            // FromNameValueCollection hands it to the JSON deserializer.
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

            // From here on, each field condition is added only when set, so on the reading side
            // its key is absent and the property stays null.
            if (this.Name != null)
            {
                parameters.Add("Name", this.Name.SerializeToJSONEx(true));
            }

            if (this.Version != null)
            {
                parameters.Add("Version", this.Version.SerializeToJSONEx(true));
            }

            if (this.Culture != null)
            {
                // "_Culture" must match the key that FromNameValueCollection reads.
                parameters.Add("_Culture", this.Culture.SerializeToJSONEx(true));
            }

            if (this.PackageCode != null)
            {
                parameters.Add("PackageCode", this.PackageCode.SerializeToJSONEx(true));
            }

            if (this.Status != null)
            {
                parameters.Add("Status", this.Status.SerializeToJSONEx(true));
            }

            if (this.Time != null)
            {
                parameters.Add("Time", this.Time.SerializeToJSONEx(true));
            }

            if (this.Url != null)
            {
                // "_Url" must match the key that FromNameValueCollection reads.
                parameters.Add("_Url", this.Url.SerializeToJSONEx(true));
            }

            if (this.Package != null)
            {
                parameters.Add("Package", this.Package.SerializeToJSONEx(true));
            }

            if (this.Category != null)
            {
                parameters.Add("Category", this.Category.SerializeToJSONEx(true));
            }

            if (this.VerNum != null)
            {
                parameters.Add("VerNum", this.VerNum.SerializeToJSONEx(true));
            }

            // Each key appears at most once, because the collection is new and each key is added
            // in a single branch.
            return parameters;
        }
    }
}
