/*
 * Describes a material-type search with eight string field conditions plus inherited paging and
 * sort order, and builds it from request data in one of two shapes. FromHttp deserializes the
 * whole condition from a single JSON parameter. FromNameValueCollection expects one key per
 * property: it parses PageIndex and PageSize as integers and reads every other key as JSON for its
 * own FieldCondition. A key that is left out or empty leaves its property null.
 */
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using MongoDB.Driver;

namespace Mirorel.Portals.SearchCondition
{
	public class MateTypeCondition : DataSearchCondition
	{
		/// <summary>
		/// ID
		/// </summary>
		public FieldCondition<string> mt_id { get; set; }

		/// <summary>
		/// 产品分类
		/// </summary>
		public FieldCondition<string> mt_cate { get; set; }

		/// <summary>
		/// 规格
		/// </summary>
		public FieldCondition<string> size { get; set; }

		public FieldCondition<string> weight { get; set; }

		/// <summary>
		/// 生产厂家
		/// </summary>
		public FieldCondition<string> manufact { get; set; }

		/// <summary>
		/// 型号
		/// </summary>
		public FieldCondition<string> spec { get; set; }

		/// <summary>
		/// 销售单位
		/// </summary>
		public FieldCondition<string> unit { get; set; }

		/// <summary>
		/// 计量单位
		/// </summary>
		public FieldCondition<string> meas_unit { get; set; }

		/// <summary>
		/// The name parameter defaults to "condition"; passing another name reads a different
		/// parameter of the same collection. A missing or empty value gives null, not an empty
		/// condition.
		/// </summary>
		public static MateTypeCondition FromHttp(NameValueCollection parameters, string name = "condition")
		{
			string conditionJson = parameters[name];
			if (string.IsNullOrEmpty(conditionJson))
				return null;
			return HelperRoutines.DeserializeFromJSONEx<MateTypeCondition>(conditionJson);
		}

		/// <summary>
		/// Key names match the property names exactly, including lower case. A new property is only
		/// read here if a matching block is added.
		/// </summary>
		public static MateTypeCondition FromNameValueCollection(NameValueCollection data)
		{
			MateTypeCondition condition = new MateTypeCondition();
			int intValue;

			string value = data["PageIndex"];
			// int.TryParse with its default style accepts a sign and surrounding whitespace, so "
			// 3" sets page index 3. Text such as "3.0" or a number beyond the int range is
			// ignored.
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

			value = data["mt_id"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.mt_id = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["mt_cate"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.mt_cate = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["size"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.size = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["weight"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.weight = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["manufact"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.manufact = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["spec"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.spec = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["unit"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.unit = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["meas_unit"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.meas_unit = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			return condition;
		}
	}
}
