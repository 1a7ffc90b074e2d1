/*
 * Maps the trade table, keyed by tid, which records a payment by a user on a device with its
 * state, payment type, goods, and decimal amount and quantity. The string constants list state
 * values and payment types for tstate and paytype, but no code here checks those fields against
 * them. A model comes from a DataRow, from separate request entries through FromHttp, or from JSON
 * in the parameters entry. Inserts and updates need only tid, and deletion is always refused.
 */
namespace Mirorel.Portals.Data
{
    using System;
    using System.Data;
    using Mirorel.Enterprise;
    using Mirorel.Enterprise.Data;
    using System.Collections.Specialized;

    [Serializable]
    [ModelAttribute(Keys = "tid", TableName = TableName)]
    public class trade : MySqlModel<trade>
    {
        /// <summary>
        /// Hides the base TableName; the ModelAttribute above reads this value.
        /// </summary>
        public new const string TableName = "trade";

        /// <summary>
        /// 交易未完成，可导致交易完成
        /// </summary>
        public const string TRADE_STATE_PENDING = "PENDING";

        /// <summary>
        /// 交易已完成
        /// </summary>
        public const string TRADE_STATE_COMPLETED = "COMPLETED";

        /// <summary>
        /// 取消交易
        /// </summary>
        public const string TRADE_STATE_CANCELLED = "CANCELLED";

        /// <summary>
        /// 卡交易
        /// </summary>
        public const string PAYTYPE_CARD = "CARD";

        /// <summary>
        /// 微信交易
        /// </summary>
        public const string PAYTYPE_WEIXIN = "WEIXIN";

        /// <summary>
        /// 支付宝交易
        /// </summary>
        public const string PAYTYPE_ZHIFUBAO = "ZHIFUBAO";

        /// <summary>
        /// VISA卡交易
        /// </summary>
        public const string PAYTYPE_VISIA = "VISIA";

        /// <summary>
        /// 万事达卡交易
        /// </summary>
        public const string PAYTYPE_MASTERCARD = "MASTERCARD";

        public string tid { get; set; }

        public string dev_id { get; set; }

        public string uid { get; set; }

        public DateTime? tdate { get; set; }

        public string tstate { get; set; }

        public string src { get; set; }

        public string paytype { get; set; }

        public string payid { get; set; }

        public string good_id { get; set; }

        public decimal? amount { get; set; }

        public decimal? g_num { get; set; }

        public static explicit operator trade(DataRow row)
        {
            return row.ToMySqlModel<trade>();
        }

        /// <summary>
        /// Only the key is required on insert, so a trade with no amount, state or payment type is
        /// accepted.
        /// </summary>
        public override bool CanInsert()
        {
            return !string.IsNullOrEmpty(tid);
        }

        public override bool CanUpdate()
        {
            return !string.IsNullOrEmpty(tid);
        }

        /// <summary>
        /// Always false, so no trade passes the delete check.
        /// </summary>
        public override bool CanDelete()
        {
            return false;
        }

        /// <summary>
        /// Builds a trade from individual request entries and copies non-empty strings as they are.
        /// Unlike svcard.FromHttp, dates and numbers go through TryParse, so bad text is skipped
        /// and leaves the property null instead of throwing.
        /// </summary>
        public static trade FromHttp(NameValueCollection parameters)
        {
            var result = new trade();
            // DateTime.Now is only a starting value: TryParse overwrites the out argument, tdate
            // is set only when parsing succeeds, and it is never defaulted to the current time.
            var temptime = DateTime.Now;
            if (!string.IsNullOrEmpty(parameters["tid"]))
            {
                result.tid = parameters["tid"];
            }
            if (!string.IsNullOrEmpty(parameters["dev_id"]))
            {
                result.dev_id = parameters["dev_id"];
            }
            if (!string.IsNullOrEmpty(parameters["uid"]))
            {
                result.uid = parameters["uid"];
            }
            // For example, tdate="abc" fails TryParse and leaves tdate null; parsing follows the
            // current culture.
            var strtemp = parameters["tdate"];
            if (!string.IsNullOrEmpty(strtemp) && DateTime.TryParse(strtemp, out temptime))
            {
                result.tdate = temptime;
            }
            if (!string.IsNullOrEmpty(parameters["tstate"]))
            {
                result.tstate = parameters["tstate"];
            }
            if (!string.IsNullOrEmpty(parameters["src"]))
            {
                result.src = parameters["src"];
            }
            if (!string.IsNullOrEmpty(parameters["paytype"]))
            {
                result.paytype = parameters["paytype"];
            }
            if (!string.IsNullOrEmpty(parameters["payid"]))
            {
                result.payid = parameters["payid"];
            }
            if (!string.IsNullOrEmpty(parameters["good_id"]))
            {
                result.good_id = parameters["good_id"];
            }
            // tempdec is shared by both decimal fields and is read only after a successful parse.
            // For example, amount="12.50" stores 12.50. Parsing uses the current culture, so the
            // accepted decimal separator depends on the server's settings.
            decimal tempdec;
            strtemp = parameters["amount"];
            if (!string.IsNullOrEmpty(strtemp) && decimal.TryParse(strtemp, out tempdec))
            {
                result.amount = tempdec;
            }
            // A failed g_num parse leaves g_num null even when amount parsed.
            strtemp = parameters["g_num"];
            if (!string.IsNullOrEmpty(strtemp) && decimal.TryParse(strtemp, out tempdec))
            {
                result.g_num = tempdec;
            }
            return result;
        }

        /// <summary>
        /// Null when the parameters entry is missing or empty.
        /// </summary>
        public new static trade FromHttpJSON(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<trade>();
        }

        /// <summary>
        /// Array form; an absent or empty entry gives null rather than an empty array.
        /// </summary>
        public new static trade[] FromHttpJSONArray(NameValueCollection parameters)
        {
            var jsonstr = parameters["parameters"];
            if (string.IsNullOrEmpty(jsonstr))
            {
                return null;
            }
            return jsonstr.DeserializeFromJSONEx<trade[]>();
        }
    }
}
