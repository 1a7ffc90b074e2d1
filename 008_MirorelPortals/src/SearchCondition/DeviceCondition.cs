/*
 * Moves a device search condition between HTTP-style parameters and object form in two ways.
 * FromHttp takes a single parameter, named "condition" unless the caller gives another name, and
 * deserializes the whole object from its JSON. FromNameValueCollection instead reads one key per
 * property: integers for paging, and JSON for the sort array and each field condition.
 * ToNameValueCollection produces that per-key layout with the property names as keys, so its
 * output suits FromNameValueCollection rather than FromHttp. Paging and sort entries are always
 * written, and filters only when set.
 */
using System;
using System.Collections.Specialized;

using Mirorel;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.SearchCondition
{
    /// <summary>
    /// Seventeen optional filters: svc_set and pctool are bool conditions, product_time and
    /// active_time are DateTime conditions, and the rest are string conditions; null means that
    /// field is not filtered.
    /// </summary>
    public class DeviceCondition : DataSearchCondition
    {
        public FieldCondition<string> sno { get; set; }
        public FieldCondition<string> dev_name { get; set; } //设备名称
        public FieldCondition<string> dev_type { get; set; } //设备类型
        public FieldCondition<DateTime> product_time { get; set; }
        public FieldCondition<string> active_code { get; set; } //激活码
        public FieldCondition<DateTime> active_time { get; set; } //激活时间
        public FieldCondition<string> acc_name { get; set; } //激活用户
        public FieldCondition<string> org_id { get; set; } //所属组织
        public FieldCondition<bool> svc_set { get; set; }
        public FieldCondition<string> pid { get; set; }
        public FieldCondition<string> chas { get; set; }
        public FieldCondition<string> osv { get; set; }
        public FieldCondition<string> appv { get; set; }
        public FieldCondition<bool> pctool { get; set; }
        public FieldCondition<string> dev_id { get; set; }
        public FieldCondition<string> profile { get; set; }
        public FieldCondition<string> hwid { get; set; }
        /// <summary>
        /// Returns null when the named parameter is missing or empty, unlike
        /// FromNameValueCollection, which always returns an instance, so callers must check the
        /// result before using it.
        /// </summary>
        public static DeviceCondition FromHttp(NameValueCollection parameters, string name = "condition")
        {
            // The whole condition arrives as one JSON text under a single key, for example
            // parameters["condition"] when no name is passed.
            string conditionJson = parameters[name];
            if (string.IsNullOrEmpty(conditionJson)) { return null; }

            return HelperRoutines.DeserializeFromJSONEx<DeviceCondition>(conditionJson);
        }

        /// <summary>
        /// Builds the condition key by key; absent or empty keys leave their properties unset, and
        /// a PageIndex such as "two" fails int.TryParse and is skipped.
        /// </summary>
        public static DeviceCondition FromNameValueCollection(NameValueCollection data)
        {
            // Each keyed block below reads its value into locals scoped to its own braces, so the
            // name item can be reused for every key.
            DeviceCondition condition = new DeviceCondition();

            { int value; string item = data["PageIndex"]; if (!string.IsNullOrEmpty(item) && int.TryParse(item, out value)) { condition.PageIndex = value; } }
            { int value; string item = data["PageSize"]; if (!string.IsNullOrEmpty(item) && int.TryParse(item, out value)) { condition.PageSize = value; } }
            { string item = data["SortFields"]; if (!string.IsNullOrEmpty(item)) { condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(item); } }

            { string item = data["sno"]; if (!string.IsNullOrEmpty(item)) { condition.sno = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["dev_name"]; if (!string.IsNullOrEmpty(item)) { condition.dev_name = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["dev_type"]; if (!string.IsNullOrEmpty(item)) { condition.dev_type = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["product_time"]; if (!string.IsNullOrEmpty(item)) { condition.product_time = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(item); } }
            { string item = data["active_code"]; if (!string.IsNullOrEmpty(item)) { condition.active_code = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["active_time"]; if (!string.IsNullOrEmpty(item)) { condition.active_time = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(item); } }
            { string item = data["acc_name"]; if (!string.IsNullOrEmpty(item)) { condition.acc_name = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["org_id"]; if (!string.IsNullOrEmpty(item)) { condition.org_id = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["svc_set"]; if (!string.IsNullOrEmpty(item)) { condition.svc_set = HelperRoutines.DeserializeFromJSONEx<FieldCondition<bool>>(item); } }
            { string item = data["pid"]; if (!string.IsNullOrEmpty(item)) { condition.pid = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["chas"]; if (!string.IsNullOrEmpty(item)) { condition.chas = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["osv"]; if (!string.IsNullOrEmpty(item)) { condition.osv = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["appv"]; if (!string.IsNullOrEmpty(item)) { condition.appv = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["pctool"]; if (!string.IsNullOrEmpty(item)) { condition.pctool = HelperRoutines.DeserializeFromJSONEx<FieldCondition<bool>>(item); } }
            { string item = data["dev_id"]; if (!string.IsNullOrEmpty(item)) { condition.dev_id = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["profile"]; if (!string.IsNullOrEmpty(item)) { condition.profile = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }
            { string item = data["hwid"]; if (!string.IsNullOrEmpty(item)) { condition.hwid = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(item); } }

            // A property whose key was missing or empty is still null here.
            return condition;
        }

        public  NameValueCollection ToNameValueCollection()
        {
            NameValueCollection parameters = new NameValueCollection();

            // Paging values at or below zero become "0": PageIndex -1 and 0 both give "0", while
            // PageIndex 4 gives "4".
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


            // SortFields always has an entry: "null" when unset, "[]" when empty, and serialized
            // JSON otherwise.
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

            // From here on, each filter is added only when non-null, under its exact property
            // name, which is the key FromNameValueCollection looks up.
            if (this.sno != null)
            {
                parameters.Add("sno", this.sno.SerializeToJSONEx(true));
            }

            if (this.dev_name != null)
            {
                parameters.Add("dev_name", this.dev_name.SerializeToJSONEx(true));
            }

            if (this.dev_type != null)
            {
                parameters.Add("dev_type", this.dev_type.SerializeToJSONEx(true));
            }

            // product_time and active_time are written from DateTime conditions and read back as
            // FieldCondition<DateTime>.
            if (this.product_time != null)
            {
                parameters.Add("product_time", this.product_time.SerializeToJSONEx(true));
            }

            if (this.active_code != null)
            {
                parameters.Add("active_code", this.active_code.SerializeToJSONEx(true));
            }

            if (this.active_time != null)
            {
                parameters.Add("active_time", this.active_time.SerializeToJSONEx(true));
            }

            if (this.acc_name != null)
            {
                parameters.Add("acc_name", this.acc_name.SerializeToJSONEx(true));
            }

            if (this.org_id != null)
            {
                parameters.Add("org_id", this.org_id.SerializeToJSONEx(true));
            }

            // svc_set and pctool are the bool conditions and are read back as
            // FieldCondition<bool>.
            if (this.svc_set != null)
            {
                parameters.Add("svc_set", this.svc_set.SerializeToJSONEx(true));
            }

            if (this.pid != null)
            {
                parameters.Add("pid", this.pid.SerializeToJSONEx(true));
            }

            if (this.chas != null)
            {
                parameters.Add("chas", this.chas.SerializeToJSONEx(true));
            }

            if (this.osv != null)
            {
                parameters.Add("osv", this.osv.SerializeToJSONEx(true));
            }

            if (this.appv != null)
            {
                parameters.Add("appv", this.appv.SerializeToJSONEx(true));
            }

            if (this.pctool != null)
            {
                parameters.Add("pctool", this.pctool.SerializeToJSONEx(true));
            }

            if (this.dev_id != null)
            {
                parameters.Add("dev_id", this.dev_id.SerializeToJSONEx(true));
            }

            if (this.profile != null)
            {
                parameters.Add("profile", this.profile.SerializeToJSONEx(true));
            }

            if (this.hwid != null)
            {
                parameters.Add("hwid", this.hwid.SerializeToJSONEx(true));
            }

            // The result has between three and twenty entries: the three always written, plus one
            // for each of the seventeen filters that is set.
            return parameters;
        }
    }

}
