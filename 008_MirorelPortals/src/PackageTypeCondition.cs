/*
 * Converts a package type search condition to and from a NameValueCollection of string values.
 * FromNameValueCollection parses PageIndex and PageSize with int.TryParse and passes SortFields
 * and the seven string field conditions through the JSON deserializer. ToNameValueCollection
 * writes the same keys back, each key matching its property name, so the keys line up between the
 * two methods. Paging and sort entries always appear in the output, and field conditions appear
 * only when they are non-null.
 */
using System.Collections.Specialized;

using Mirorel;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals
{
    /// <summary>
    /// All seven filters are string conditions, and a null property means its field is not
    /// filtered.
    /// </summary>
    public class PackageTypeCondition : DataSearchCondition
    {
        public FieldCondition<string> Code { get; set; }
        public FieldCondition<string> Vehicles { get; set; }
        public FieldCondition<string> Fuels { get; set; }
        public FieldCondition<string> Zones { get; set; }
        public FieldCondition<string> Package { get; set; }
        public FieldCondition<string> Category { get; set; }
        public FieldCondition<string> Folder { get; set; }
        
        /// <summary>
        /// Starts from a new instance and overwrites a property only when its key holds a non-empty
        /// string; a PageSize of "20" sets 20, while "" or "x" leaves the value the instance
        /// already has.
        /// </summary>
        public static PackageTypeCondition FromNameValueCollection(NameValueCollection data)
        {
            PackageTypeCondition condition = new PackageTypeCondition();

            { int value; string item = data["PageIndex"]; if (!string.IsNullOrEmpty(item) && int.TryParse(item, out value)) { condition.PageIndex = value; } }
            { int value; string item = data["PageSize"]; if (!string.IsNullOrEmpty(item) && int.TryParse(item, out value)) { condition.PageSize = value; } }
            { string item = data["SortFields"]; if (!string.IsNullOrEmpty(item)) { condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(item); } }

            { string item = data["Code"]; if (!string.IsNullOrEmpty(item)) { condition.Code = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Vehicles"]; if (!string.IsNullOrEmpty(item)) { condition.Vehicles = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Fuels"]; if (!string.IsNullOrEmpty(item)) { condition.Fuels = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Zones"]; if (!string.IsNullOrEmpty(item)) { condition.Zones = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Package"]; if (!string.IsNullOrEmpty(item)) { condition.Package = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Category"]; if (!string.IsNullOrEmpty(item)) { condition.Category = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["Folder"]; if (!string.IsNullOrEmpty(item)) { condition.Folder = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }


            // A filter whose key was absent or empty is still null here.
            return condition;
        }

        public NameValueCollection ToNameValueCollection()
        {
            NameValueCollection parameters = new NameValueCollection();

            // A PageIndex of zero or less is written as "0", so -1 and 0 produce the same entry.
            if (this.PageIndex <= 0)
            {
                parameters.Add("PageIndex", "0");
            }
            else
            {
                parameters.Add("PageIndex", this.PageIndex.ToString());
            }

            // PageSize is written under the same rule, so a negative size never reaches the
            // collection.
            if (this.PageSize <= 0)
            {
                parameters.Add("PageSize", "0");
            }
            else
            {
                parameters.Add("PageSize", this.PageSize.ToString());
            }


            // A missing sort array is written as the text "null" rather than leaving the key out,
            // so SortFields is present in every output; an empty array becomes "[]".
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

            // Field conditions are optional: a null one is left out entirely rather than written
            // as "null", unlike SortFields above.
            if (this.Code != null)
            {
                parameters.Add("Code", this.Code.SerializeToJSONEx(true));
            }

            if (this.Vehicles != null)
            {
                parameters.Add("Vehicles", this.Vehicles.SerializeToJSONEx(true));
            }

            if (this.Fuels != null)
            {
                parameters.Add("Fuels", this.Fuels.SerializeToJSONEx(true));
            }

            if (this.Zones != null)
            {
                parameters.Add("Zones", this.Zones.SerializeToJSONEx(true));
            }

            if (this.Package != null)
            {
                parameters.Add("Package", this.Package.SerializeToJSONEx(true));
            }

            if (this.Category != null)
            {
                parameters.Add("Category", this.Category.SerializeToJSONEx(true));
            }

            if (this.Folder != null)
            {
                parameters.Add("Folder", this.Folder.SerializeToJSONEx(true));
            }

            // The result always holds PageIndex, PageSize and SortFields, plus one entry for each
            // set filter, so it has between three and ten entries.
            return parameters;
        }
    }

}
