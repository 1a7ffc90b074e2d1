/*
 * Holds a service-card search with string, DateTime and integer field conditions plus paging and
 * sort order. It is built from request data either as one JSON document under a named parameter
 * (FromHttp) or as separate keys per property (FromNameValueCollection). Only reading is provided
 * here. In the per-key form, each field value must be JSON for its own FieldCondition type, while
 * paging values are plain integers.
 */
using System;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using MongoDB.Driver;

namespace Mirorel.Portals.SearchCondition
{
	public class SvcardCondition : DataSearchCondition
	{
		/// <summary>
		/// 服务卡ID
		/// </summary>
		public FieldCondition<string> cid { get; set; }

		public FieldCondition<string> zone { get; set; }

		/// <summary>
		/// ID
		/// </summary>
		public FieldCondition<string> devid { get; set; }

		public FieldCondition<string> orgid { get; set; }

		public FieldCondition<string> svcset { get; set; }

		public FieldCondition<DateTime> reg_time { get; set; }

		public FieldCondition<DateTime> act_time { get; set; }

		public FieldCondition<DateTime> deadline { get; set; }

		public FieldCondition<int> svcdays { get; set; }

		/// <summary>
		/// Returns null when the named parameter, "condition" by default, is missing or empty;
		/// callers must handle that before use.
		/// </summary>
		public static SvcardCondition FromHttp(NameValueCollection parameters, string name = "condition")
		{
			string conditionJson = parameters[name];
			if (string.IsNullOrEmpty(conditionJson))
				return null;
			return HelperRoutines.DeserializeFromJSONEx<SvcardCondition>(conditionJson);
		}

		/// <summary>
		/// Throws NullReferenceException if data is null. Each missing or empty key leaves its
		/// property null, so an empty collection yields a condition carrying only the starting
		/// paging and sort values.
		/// </summary>
		public static SvcardCondition FromNameValueCollection(NameValueCollection data)
		{
			SvcardCondition condition = new SvcardCondition();
			int intValue;

			string value = data["PageIndex"];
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

			value = data["cid"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.cid = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["zone"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.zone = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["devid"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.devid = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			// svcset is read before orgid. Each block assigns only its own property, so this order
			// has no effect on the result.
			value = data["svcset"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.svcset = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["orgid"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.orgid = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			// The three date keys are decoded as DateTime conditions and svcdays as an integer
			// condition, so their JSON must hold values of those types.
			value = data["reg_time"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.reg_time = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(value);
			}

			value = data["act_time"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.act_time = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(value);
			}

			value = data["deadline"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.deadline = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(value);
			}

			value = data["svcdays"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.svcdays = HelperRoutines.DeserializeFromJSONEx<FieldCondition<int>>(value);
			}
			

			return condition;
		}
	}
}
