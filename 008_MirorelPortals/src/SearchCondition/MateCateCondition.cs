/*
 * Holds a search over two string columns plus paging and sort order. FromHttp builds it from one
 * JSON document under a named request parameter. FromNameValueCollection builds it from separate
 * keys, each field key holding its own JSON.
 */
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using MongoDB.Driver;

namespace Mirorel.Portals.SearchCondition
{
	public class MateCateCondition : DataSearchCondition
	{
		/// <summary>
		/// ID
		/// </summary>
		public FieldCondition<string> mc_id { get; set; }

		public FieldCondition<string> mc_name { get; set; }

		/// <summary>
		/// Returns null rather than an empty condition when the named parameter is missing or
		/// empty, so callers must check the result before use.
		/// </summary>
		public static MateCateCondition FromHttp(NameValueCollection parameters, string name = "condition")
		{
			string conditionJson = parameters[name];
			if (string.IsNullOrEmpty(conditionJson))
				return null;
			return HelperRoutines.DeserializeFromJSONEx<MateCateCondition>(conditionJson);
		}

		public static MateCateCondition FromNameValueCollection(NameValueCollection data)
		{
			MateCateCondition condition = new MateCateCondition();
			int intValue;

			string value = data["PageIndex"];
			// Paging text that is not an integer, or a repeated key joined with commas, is skipped
			// and the page value the new instance started with is kept.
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

			value = data["mc_id"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.mc_id = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["mc_name"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.mc_name = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			return condition;
		}
	}
}
