/*
 * Carries a search over DocLib records and converts it to and from a NameValueCollection. Each
 * DocLib property has a FieldCondition of the same name and value type, and a null property means
 * no condition on that field. FromNameValueCollection reads one JSON-encoded FieldCondition per
 * key, and ToNameValueCollection writes one per non-null property. Both methods first run an
 * inherited DataSearchCondition step: ParseNameValueCollection when reading and
 * ToNameValueCollectionBase when writing.
 */
using System;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.Portals;
using Mirorel.Portals.Data;

namespace Mirorel.Portals.Data.NoSql.BaseDocRepo
{
    public class DocLibCondition : DataSearchCondition
    {
        /// <summary>
        /// Each property stays null until a matching key is parsed or a caller sets it.
        /// </summary>
        public FieldCondition<string> doc_id { get; set; }
        public FieldCondition<string> hashid { get; set; }
        public FieldCondition<string> code { get; set; }
        public FieldCondition<string> domain { get; set; }
        public FieldCondition<string> proj_id { get; set; }
        public FieldCondition<string> acc_name { get; set; }
        public FieldCondition<string> ext { get; set; }
        public FieldCondition<string> mimetype { get; set; }
        public FieldCondition<string> path { get; set; }
        public FieldCondition<string> url { get; set; }
        public FieldCondition<string> culture { get; set; }
        public FieldCondition<long> size { get; set; }
        public FieldCondition<string> author { get; set; }
        public FieldCondition<string> committer { get; set; }
        public FieldCondition<string> version { get; set; }
        public FieldCondition<DateTime> cre_time { get; set; }
        public FieldCondition<DateTime> up_time { get; set; }
        public FieldCondition<string> remarks { get; set; }
        /// <summary>
        /// A key that is missing or holds an empty string leaves its property null, so an empty
        /// collection yields a condition with every field condition null.
        /// </summary>
        public static DocLibCondition FromNameValueCollection(NameValueCollection data)
        {
            DocLibCondition condi = new DocLibCondition();
            // Base-class keys are handled by the inherited parser; this method only adds the
            // eighteen field keys below.
            condi.ParseNameValueCollection(data);
            // Reused for each key; it holds the raw JSON text, or null when the key is absent.
            string tmp;
            
            
            // Keys are the exact property names. A key added twice to the collection comes back
            // from the indexer as its values joined by commas, and that joined text is passed to
            // the JSON parser as one string.
            tmp = data["doc_id"];
            // Only null and empty values are skipped; whitespace or malformed text still reaches
            // DeserializeFromJSONEx, so what happens on bad input is decided there.
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.doc_id = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["hashid"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.hashid = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["code"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.code = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["domain"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.domain = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["proj_id"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.proj_id = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["acc_name"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.acc_name = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["ext"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.ext = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["mimetype"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.mimetype = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["path"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.path = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["url"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.url = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["culture"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.culture = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["size"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                // size is the only numeric field and is read as FieldCondition<long>.
                condi.size = HelperRoutines.DeserializeFromJSONEx<FieldCondition<long>>(tmp);
            }
            tmp = data["author"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.author = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["committer"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.committer = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["version"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.version = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            tmp = data["cre_time"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                // Both timestamps decode as FieldCondition<DateTime>, so their JSON must hold
                // values the deserializer reads as dates.
                condi.cre_time = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(tmp);
            }
            tmp = data["up_time"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.up_time = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(tmp);
            }
            tmp = data["remarks"];
            if (string.IsNullOrEmpty(tmp) == false)
            {
                condi.remarks = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(tmp);
            }
            // Returned even when no field key was present.
            return condi;
        }

        /// <summary>
        /// Inverse of FromNameValueCollection: it starts from the inherited entries and appends one
        /// key per non-null property, using the same names and the matching JSON helper, so the two
        /// methods must change together when a field is added or renamed.
        /// </summary>
        public NameValueCollection ToNameValueCollection()
        {
            // Example: with only domain and size set, the result holds the base entries plus a
            // domain key and a size key, each carrying the serialized FieldCondition.
            NameValueCollection data = base.ToNameValueCollectionBase();
            // Null properties are left out rather than written as empty keys, which
            // FromNameValueCollection would also treat as no condition.
            if (doc_id != null)
            {
                data.Add("doc_id", HelperRoutines.SerializeToJSONEx(doc_id));
            }
            if (hashid != null)
            {
                data.Add("hashid", HelperRoutines.SerializeToJSONEx(hashid));
            }
            if (code != null)
            {
                data.Add("code", HelperRoutines.SerializeToJSONEx(code));
            }
            if (domain != null)
            {
                data.Add("domain", HelperRoutines.SerializeToJSONEx(domain));
            }
            if (proj_id != null)
            {
                data.Add("proj_id", HelperRoutines.SerializeToJSONEx(proj_id));
            }
            if (acc_name != null)
            {
                data.Add("acc_name", HelperRoutines.SerializeToJSONEx(acc_name));
            }
            if (ext != null)
            {
                data.Add("ext", HelperRoutines.SerializeToJSONEx(ext));
            }
            if (mimetype != null)
            {
                data.Add("mimetype", HelperRoutines.SerializeToJSONEx(mimetype));
            }
            if (path != null)
            {
                data.Add("path", HelperRoutines.SerializeToJSONEx(path));
            }
            if (url != null)
            {
                data.Add("url", HelperRoutines.SerializeToJSONEx(url));
            }
            if (culture != null)
            {
                data.Add("culture", HelperRoutines.SerializeToJSONEx(culture));
            }
            // The whole FieldCondition<long> is serialized, not a bare number.
            if (size != null)
            {
                data.Add("size", HelperRoutines.SerializeToJSONEx(size));
            }
            if (author != null)
            {
                data.Add("author", HelperRoutines.SerializeToJSONEx(author));
            }
            if (committer != null)
            {
                data.Add("committer", HelperRoutines.SerializeToJSONEx(committer));
            }
            if (version != null)
            {
                data.Add("version", HelperRoutines.SerializeToJSONEx(version));
            }
            if (cre_time != null)
            {
                data.Add("cre_time", HelperRoutines.SerializeToJSONEx(cre_time));
            }
            if (up_time != null)
            {
                data.Add("up_time", HelperRoutines.SerializeToJSONEx(up_time));
            }
            if (remarks != null)
            {
                data.Add("remarks", HelperRoutines.SerializeToJSONEx(remarks));
            }
            // The same instance that ToNameValueCollectionBase returned, with the field keys
            // appended.
            return data;
        }
    }
}
