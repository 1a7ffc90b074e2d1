/*
 * Holds a trade search with string, DateTime and decimal field conditions plus inherited paging
 * and sort order, and moves it between request data and a typed object. FromHttp deserializes a
 * whole condition from one JSON parameter. FromNameValueCollection reads one key per property,
 * with paging as integers and fields as JSON. ToNameValueCollection writes the same keys back:
 * paging and sort order always, field conditions only when set. Because the reader and writer
 * share key names, an added or renamed property needs matching blocks in both.
 */
using System;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using MongoDB.Driver;

namespace Mirorel.Portals.SearchCondition
{
	public class TradeSearchCondition : DataSearchCondition
	{
		/// <summary>
		/// 平台交易流水号
		/// mcode(4)+Year(2)+Month(2)+day(2)+辰(2)+旬(3)
		/// </summary>
		public FieldCondition<string> tid { get; set; }

		/// <summary>
		/// 设备ID
		/// </summary>
		public FieldCondition<string> dev_id { get; set; }

		/// <summary>
		/// acc中uid
		/// </summary>
		public FieldCondition<string> uid { get; set; }

		/// <summary>
		/// 交易时间
		/// </summary>
		public FieldCondition<DateTime> tdate { get; set; }

		/// <summary>
		/// 交易状态
		/// </summary>
		public FieldCondition<string> tstate { get; set; }

		/// <summary>
		/// 来源
		/// </summary>
		public FieldCondition<string> src { get; set; }

		/// <summary>
		/// 支付方式：www.cmbchina.com 招商银行
		/// </summary>
		public FieldCondition<string> paytype { get; set; }

		/// <summary>
		/// 支付平台流水号
		/// </summary>
		public FieldCondition<string> payid { get; set; }

		/// <summary>
		/// GoodsID
		/// </summary>
		public FieldCondition<string> good_id { get; set; }

		/// <summary>
		/// 应支付金额（人民币元）
		/// </summary>
		public FieldCondition<decimal> amount { get; set; }

		/// <summary>
		/// 购买点数
		/// </summary>
		public FieldCondition<decimal> g_num { get; set; }

		/// <summary>
		/// The name parameter defaults to "condition". A missing or empty value returns null rather
		/// than an empty condition.
		/// </summary>
		public static TradeSearchCondition FromHttp(NameValueCollection parameters, string name = "condition")
		{
			string conditionJson = parameters[name];
			if (string.IsNullOrEmpty(conditionJson))
				return null;
			return HelperRoutines.DeserializeFromJSONEx<TradeSearchCondition>(conditionJson);
		}

		/// <summary>
		/// Throws NullReferenceException if data is null. A missing or empty field key leaves that
		/// property null, and non-integer paging text leaves the starting page value.
		/// </summary>
		public static TradeSearchCondition FromNameValueCollection(NameValueCollection data)
		{
			TradeSearchCondition condition = new TradeSearchCondition();
			int intValue;

			string value = data["PageIndex"];
			// Repeated keys arrive joined by commas. PageIndex sent as 1 and 2 reads as "1,2",
			// fails TryParse and is ignored.
			if (!string.IsNullOrEmpty(value) && int.TryParse(value, out intValue))
			{
				condition.PageIndex = intValue;
			}

			value = data["PageSize"];
			if (!string.IsNullOrEmpty(value) && int.TryParse(value, out intValue))
			{
				condition.PageSize = intValue;
			}

			value = data["SortFields"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(value);
			}

			value = data["tid"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.tid = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["dev_id"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.dev_id = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["uid"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.uid = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["tdate"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.tdate = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(value);
			}

			value = data["tstate"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.tstate = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["src"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.src = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["paytype"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.paytype = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["payid"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.payid = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["good_id"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.good_id = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			// amount and g_num are decoded as decimal conditions. The decimal type stores values
			// such as 0.1 exactly, unlike double.
			value = data["amount"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.amount = HelperRoutines.DeserializeFromJSONEx<FieldCondition<decimal>>(value);
			}

			value = data["g_num"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.g_num = HelperRoutines.DeserializeFromJSONEx<FieldCondition<decimal>>(value);
			}

			return condition;
		}

		/// <summary>
		/// PageIndex, PageSize and SortFields are always written, so the result has at least three
		/// entries. The field keys follow in the same order FromNameValueCollection reads them.
		/// </summary>
		public NameValueCollection ToNameValueCollection()
		{
			NameValueCollection data = new NameValueCollection();

			// PageIndex -1 is written as "0" and PageIndex 5 as "5". Any value of zero or below
			// collapses to "0".
			if (PageIndex <= 0)
			{
				data.Add("PageIndex", "0");
			}
			else
			{
				data.Add("PageIndex", PageIndex.ToString());
			}

			if (PageSize <= 0)
			{
				data.Add("PageSize", "0");
			}
			else
			{
				data.Add("PageSize", PageSize.ToString());
			}

			// Null is written as the literal null and a zero-length array as []. Only a non-empty
			// array reaches the serializer, which keeps the empty and null cases distinct in the
			// text.
			if (SortFields == null)
			{
				data.Add("SortFields", "null");
			}
			else if (SortFields.Length == 0)
			{
				data.Add("SortFields", "[]");
			}
			else
			{
				data.Add("SortFields", HelperRoutines.SerializeToJSONEx(SortFields));
			}

			// Each field key is added only when its condition is non-null, so an absent key means
			// that filter is not in use.
			if (tid != null)
			{
				data.Add("tid", HelperRoutines.SerializeToJSONEx(tid));
			}

			if (dev_id != null)
			{
				data.Add("dev_id", HelperRoutines.SerializeToJSONEx(dev_id));
			}

			if (uid != null)
			{
				data.Add("uid", HelperRoutines.SerializeToJSONEx(uid));
			}

			if (tdate != null)
			{
				data.Add("tdate", HelperRoutines.SerializeToJSONEx(tdate));
			}

			if (tstate != null)
			{
				data.Add("tstate", HelperRoutines.SerializeToJSONEx(tstate));
			}

			if (src != null)
			{
				data.Add("src", HelperRoutines.SerializeToJSONEx(src));
			}

			if (paytype != null)
			{
				data.Add("paytype", HelperRoutines.SerializeToJSONEx(paytype));
			}

			if (payid != null)
			{
				data.Add("payid", HelperRoutines.SerializeToJSONEx(payid));
			}

			if (good_id != null)
			{
				data.Add("good_id", HelperRoutines.SerializeToJSONEx(good_id));
			}

			if (amount != null)
			{
				data.Add("amount", HelperRoutines.SerializeToJSONEx(amount));
			}

			if (g_num != null)
			{
				data.Add("g_num", HelperRoutines.SerializeToJSONEx(g_num));
			}

			return data;
		}
	}
}
