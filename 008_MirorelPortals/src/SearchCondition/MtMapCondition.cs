/*
 * Describes a search over pairs of material codes with two integer quantity columns, plus paging
 * and sort order. It is read either whole from one JSON parameter (FromHttp) or key by key
 * (FromNameValueCollection), where paging keys are plain integers and field keys are JSON.
 */
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using MongoDB.Driver;

namespace Mirorel.Portals.SearchCondition
{
	public class MtMapCondition : DataSearchCondition
	{
		/// <summary>
		/// 成品物料编码
		/// </summary>
		public FieldCondition<string> p_mt { get; set; }

		/// <summary>
		/// 在产品ID
		/// </summary>
		public FieldCondition<string> c_mt { get; set; }

		/// <summary>
		/// 单位用量
		/// </summary>
		public FieldCondition<int> u_num { get; set; }

		/// <summary>
		/// 计量数
		/// </summary>
		public FieldCondition<int> meas_num { get; set; }

		/// <summary>
		/// Returns null when the named parameter, "condition" by default, is missing or empty.
		/// </summary>
		public static MtMapCondition FromHttp(NameValueCollection parameters, string name = "condition")
		{
			string conditionJson = parameters[name];
			if (string.IsNullOrEmpty(conditionJson))
				return null;
			return HelperRoutines.DeserializeFromJSONEx<MtMapCondition>(conditionJson);
		}

		public static MtMapCondition FromNameValueCollection(NameValueCollection data)
		{
			MtMapCondition condition = new MtMapCondition();
			int intValue;

			string value = data["PageIndex"];
			// "10" sets page 10, while "ten", an empty value or a repeated key joined as "1,2"
			// leaves the starting value.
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

			value = data["p_mt"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.p_mt = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["c_mt"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.c_mt = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			// u_num and meas_num are decoded as FieldCondition<int>, so their values must fit an
			// int. The other two fields are string conditions.
			value = data["u_num"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.u_num = HelperRoutines.DeserializeFromJSONEx<FieldCondition<int>>(value);
			}

			value = data["meas_num"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.meas_num = HelperRoutines.DeserializeFromJSONEx<FieldCondition<int>>(value);
			}

			return condition;
		}
	}
}
