/*
 * Maps the user table, keyed by acc_name. It holds the password field, contact details with their
 * verification flags, lock and online state, and the sno and dev_id of a linked device. It
 * converts from a DataRow or from JSON in the parameters entry, and insert, update and delete each
 * need only a non-empty acc_name.
 */
namespace Mirorel.Portals.Data
{
    using System;
    using System.Collections.Specialized;
    using System.Data;
    using Mirorel.Enterprise;
    using Mirorel.Enterprise.Data;
    using Mirorel.Portals.SearchCondition;

    [Serializable]
    [ModelAttribute(Keys = "acc_name", TableName = TableName)]
    public class user : MySqlModel<user>
    {
        public new const string TableName = "user";

        public string acc_name { get; set; }

        public string nick_name { get; set; }

        public string passwd { get; set; }

        public string remarks { get; set; }

        public DateTime? last_login { get; set; }

        public DateTime? cre_time { get; set; }

        public bool? online { get; set; }

        public bool? islocked { get; set; }

        public DateTime? last_lock { get; set; }

        public string email { get; set; }

        public string phone { get; set; }

        public bool? activated { get; set; }

        public string sno { get; set; }

        public string dev_id { get; set; }

        public string thumb { get; set; }

        public int? attenum { get; set; }

        public bool? email_valid { get; set; }

        public bool? phone_valid { get; set; }

        public string last_ip { get; set; }

        public string cname { get; set; }

        /// <summary>
        /// Explicit cast from a DataRow; the ToMySqlModel extension does the mapping.
        /// </summary>
        public static explicit operator user(DataRow row)
        {
            return row.ToMySqlModel<user>();
        }

        /// <summary>
        /// acc_name is the sole requirement, and userMaintainer.Activate calls this before building
        /// its SQL, so a user without an account name is rejected there too.
        /// </summary>
        public override bool CanInsert()
        {
            return !string.IsNullOrEmpty(acc_name);
        }

        public override bool CanUpdate()
        {
            return CanInsert();
        }

        public override bool CanDelete()
        {
            return CanInsert();
        }

        /// <summary>
        /// Null when the parameters entry is missing or empty; otherwise every field, passwd
        /// included, is taken as given in the JSON.
        /// </summary>
        public new static user FromHttpJSON(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<user>();
        }
        /// <summary>
        /// Array form; an absent or empty entry gives null, not an empty array.
        /// </summary>
        public new static user[] FromHttpJSONArray(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<user[]>();
        }
    }
}
