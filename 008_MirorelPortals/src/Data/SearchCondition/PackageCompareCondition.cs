/*
 * Describes a filtered, paged search over package comparisons and converts it to and from a
 * name/value collection. FromNameValueCollection parses PageIndex and PageSize as integers and
 * deserializes SortFields and each field filter from serialized text. ToNameValueCollection writes
 * the same keys back and serializes each non-null filter. The culture and url filters use the keys
 * "_Culture" and "_Url" in both directions, so the two methods stay compatible only while those
 * names match.
 */
using System.Collections.Specialized;
using System;
using Mirorel.Enterprise.Data;
using Mirorel.Enterprise;

namespace Mirorel.Portals.Data.SearchCondition
{
    /// <summary>
    /// Besides the inherited paging and sort fields, each property is an optional FieldCondition;
    /// null means no filter on that field.
    /// </summary>
    public class PackageCompareCondition : DataSearchCondition
    {
        public FieldCondition<string> Name
        {
            get;
            set;
        }

        public FieldCondition<string> OriginVersion
        {
            get;
            set;
        }

        public FieldCondition<string> DestVersion
        {
            get;
            set;
        }

        public FieldCondition<string> Culture
        {
            get;
            set;
        }

        public FieldCondition<string> PackageCode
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
        /// The time filters use FieldCondition&lt;DateTime&gt; and EnableFlag uses
        /// FieldCondition&lt;int&gt;. Their serialized text must therefore deserialize into those
        /// types rather than into strings.
        /// </summary>
        public FieldCondition<DateTime> CreatedTime
        {
            get;
            set;
        }

        public FieldCondition<DateTime> UpdatedTime
        {
            get;
            set;
        }

        public FieldCondition<string> Url
        {
            get;
            set;
        }

        public FieldCondition<string> FullUrl
        {
            get;
            set;
        }

        public FieldCondition<string> Category
        {
            get;
            set;
        }

        public FieldCondition<int> EnableFlag
        {
            get;
            set;
        }

        /// <summary>
        /// A missing or empty key leaves its property unset. A page value that fails int.TryParse,
        /// such as "ten", is ignored the same way.
        /// </summary>
        public static PackageCompareCondition FromNameValueCollection(NameValueCollection data)
        {
            PackageCompareCondition condition = new PackageCompareCondition();

            int i;

            // PageIndex and PageSize share the variable i. Each value is copied out right after
            // its own TryParse, so the second parse cannot disturb the first.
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
                // The text must deserialize into a SortField array; it is not split into names
                // here.
                condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(strValue);
            }

            strValue = data["Name"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.Name = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(strValue);
            }

            strValue = data["OriginVersion"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.OriginVersion = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(strValue);
            }

            strValue = data["DestVersion"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.DestVersion = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(strValue);
            }

            // Read from "_Culture", not "Culture". ToNameValueCollection writes the same key.
            strValue = data["_Culture"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.Culture = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(strValue);
            }

            strValue = data["PackageCode"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.PackageCode = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(strValue);
            }

            strValue = data["Status"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.Status = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(strValue);
            }

            strValue = data["CreatedTime"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.CreatedTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(strValue);
            }

            strValue = data["UpdatedTime"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.UpdatedTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(strValue);
            }

            // Likewise "_Url" rather than "Url", matching the key written in
            // ToNameValueCollection.
            strValue = data["_Url"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.Url = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(strValue);
            }

            strValue = data["FullUrl"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.FullUrl = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(strValue);
            }

            strValue = data["Category"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.Category = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(strValue);
            }

            strValue = data["EnableFlag"];
            if (!string.IsNullOrEmpty(strValue))
            {
                condition.EnableFlag = HelperRoutines.DeserializeFromJSONEx<FieldCondition<int>>(strValue);
            }

            return condition;
        }

        /// <summary>
        /// Builds a fresh collection. PageIndex, PageSize and SortFields are always present, while
        /// each filter key appears only when its property is non-null.
        /// </summary>
        public NameValueCollection ToNameValueCollection()
        {
            NameValueCollection data = new NameValueCollection();

            // Non-positive values are written as "0". For example, PageIndex -3 is written as "0",
            // which FromNameValueCollection reads back as 0, so the round trip does not keep the
            // negative value.
            if (this.PageIndex <= 0)
            {
                data.Add("PageIndex", "0");
            }
            else
            {
                data.Add("PageIndex", this.PageIndex.ToString());
            }

            if (this.PageSize <= 0)
            {
                data.Add("PageSize", "0");
            }
            else
            {
                data.Add("PageSize", this.PageSize.ToString());
            }

            // A null SortFields is written as the text "null" and an empty array as "[]". Neither
            // is empty, so FromNameValueCollection hands both to the deserializer instead of
            // skipping them.
            if (this.SortFields == null)
            {
                data.Add("SortFields", "null");
            }
            else if (this.SortFields.Length == 0)
            {
                data.Add("SortFields", "[]");
            }
            else
            {
                data.Add("SortFields", HelperRoutines.SerializeToJSONEx(this.SortFields));
            }

            // Null filters are left out entirely, which FromNameValueCollection treats the same as
            // an absent key.
            if (this.Name != null)
            {
                data.Add("Name", HelperRoutines.SerializeToJSONEx(this.Name));
            }

            if (this.OriginVersion != null)
            {
                data.Add("OriginVersion", HelperRoutines.SerializeToJSONEx(this.OriginVersion));
            }

            if (this.DestVersion != null)
            {
                data.Add("DestVersion", HelperRoutines.SerializeToJSONEx(this.DestVersion));
            }

            if (this.Culture != null)
            {
                data.Add("_Culture", HelperRoutines.SerializeToJSONEx(this.Culture));
            }

            if (this.PackageCode != null)
            {
                data.Add("PackageCode", HelperRoutines.SerializeToJSONEx(this.PackageCode));
            }

            if (this.Status != null)
            {
                data.Add("Status", HelperRoutines.SerializeToJSONEx(this.Status));
            }

            if (this.CreatedTime != null)
            {
                // Each filter is serialized as a whole FieldCondition, matching what
                // FromNameValueCollection deserializes for the same key.
                data.Add("CreatedTime", HelperRoutines.SerializeToJSONEx(this.CreatedTime));
            }

            if (this.UpdatedTime != null)
            {
                data.Add("UpdatedTime", HelperRoutines.SerializeToJSONEx(this.UpdatedTime));
            }

            if (this.Url != null)
            {
                data.Add("_Url", HelperRoutines.SerializeToJSONEx(this.Url));
            }

            if (this.FullUrl != null)
            {
                data.Add("FullUrl", HelperRoutines.SerializeToJSONEx(this.FullUrl));
            }

            if (this.Category != null)
            {
                data.Add("Category", HelperRoutines.SerializeToJSONEx(this.Category));
            }

            if (this.EnableFlag != null)
            {
                data.Add("EnableFlag", HelperRoutines.SerializeToJSONEx(this.EnableFlag));
            }

            return data;
        }
    }
}
