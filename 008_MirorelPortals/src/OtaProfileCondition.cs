/*
 * Converts an OtaProfileCondition search filter to and from a NameValueCollection.
 * FromNameValueCollection parses the paging keys as integers and passes the sort and field keys to
 * HelperRoutines as JSON, skipping missing or empty entries. ToNameValueCollection writes the same
 * keys back, clamps the paging values and leaves out field conditions that are not set.
 */
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals
{
    public class OtaProfileCondition : DataSearchCondition
    {
        public FieldCondition<string> sno { get; set; }

        public FieldCondition<string> tgt_ver { get; set; }

        public FieldCondition<string> cause { get; set; }

        /// <summary>
        /// New instance.
        /// </summary>
        /// <param name="data">Source name-value collection</param>
        public static OtaProfileCondition FromNameValueCollection(System.Collections.Specialized.NameValueCollection data)
        {

            var condition = new OtaProfileCondition();

            int val;
            // The key variable only holds the current lookup name; each block reads one key and
            // sets at most one property.
            string key = "PageIndex";
            string text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                // A value that fails to parse is ignored and PageIndex keeps its default; this
                // includes one outside the int range such as "3000000000", or a repeated key that
                // arrives comma-joined.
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
            key = "sno";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                condition.sno = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text);
            }
            key = "tgt_ver";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                condition.tgt_ver = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text);
            }
            key = "cause";
            text = data[key];
            if (!string.IsNullOrEmpty(text))
            {
                condition.cause = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(text);
            }
            return condition;
        }

        /// <summary>
        /// Cast this instance to name value collection
        /// </summary>
        /// <returns></returns>
        public System.Collections.Specialized.NameValueCollection ToNameValueCollection() 
        {
            
                var basicData = new System.Collections.Specialized.NameValueCollection();

                // Negative paging values are written as "0", so a PageIndex of -5 reads back
                // through FromNameValueCollection as 0, not -5.
                if (this.PageIndex <= 0)
                    basicData.Add("PageIndex", "0");
                else
                    basicData.Add("PageIndex", this.PageIndex.ToString());

                if (this.PageSize <= 0)
                    basicData.Add("PageSize", "0");
                else
                    basicData.Add("PageSize", this.PageSize.ToString());

                // SortFields is written in every case: null becomes the literal text "null", an
                // empty array becomes "[]", and other arrays are serialized.
                if (this.SortFields == null)
                    basicData.Add("SortFields", "null");
                else if (this.SortFields.Length == 0)
                    basicData.Add("SortFields", "[]");
                else
                    basicData.Add("SortFields", HelperRoutines.SerializeToJSONEx(this.SortFields, true, false));

                // Field conditions are added only when non-null, so a key missing from the output
                // leaves the matching property unset when the collection is read back.
                if (this.sno != null)
                    basicData.Add("sno", HelperRoutines.SerializeToJSONEx(this.sno, true, false));

                if (this.tgt_ver != null)
                    basicData.Add("tgt_ver", HelperRoutines.SerializeToJSONEx(this.tgt_ver, true, false));

                if (this.cause != null)
                    basicData.Add("cause", HelperRoutines.SerializeToJSONEx(this.cause, true, false));

                return basicData;

        }
    }
}
