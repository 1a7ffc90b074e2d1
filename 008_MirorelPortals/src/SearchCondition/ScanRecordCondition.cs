/*
 * Carries a scan-record search between request data and a typed object. It holds integer
 * conditions for the error code and device id, a DateTime condition and string conditions, plus
 * paging and sort order. FromHttp reads the whole search from one JSON parameter.
 * FromNameValueCollection and ToNameValueCollection map it to and from one key per property, with
 * paging as plain integers and everything else as JSON. The two per-key methods share key names,
 * so a key changed in one must be changed in the other.
 */
using System;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using MongoDB.Driver;

namespace Mirorel.Portals.SearchCondition
{
	public class ScanRecordCondition : DataSearchCondition
	{
		/// <summary>
		/// 包错误码
		/// </summary>
		public FieldCondition<int> ErrCode { get; set; }

		/// <summary>
		/// 刷包绝对目录
		/// </summary>
		public FieldCondition<string> PackagePath { get; set; }

		/// <summary>
		/// 扫描的设备id
		/// </summary>
		public FieldCondition<int> RalvelioID { get; set; }

		/// <summary>
		/// 访问时间
		/// </summary>
		public FieldCondition<DateTime> Time { get; set; }

		/// <summary>
		/// 车辆名称
		/// </summary>
		public FieldCondition<string> VehicleName { get; set; }

		public FieldCondition<string> VIN { get; set; }

		/// <summary>
		/// Returns null when the named parameter is missing or empty. Only that one parameter is
		/// consulted, and any separate paging keys are ignored.
		/// </summary>
		public static ScanRecordCondition FromHttp(NameValueCollection parameters, string name = "condition")
		{
			string conditionJson = parameters[name];
			if (string.IsNullOrEmpty(conditionJson))
				return null;
			return HelperRoutines.DeserializeFromJSONEx<ScanRecordCondition>(conditionJson);
		}

		/// <summary>
		/// ErrCode and RalvelioID are decoded as integer conditions, Time as a DateTime condition; a
		/// value of the wrong type fails inside DeserializeFromJSONEx.
		/// </summary>
		public static ScanRecordCondition FromNameValueCollection(NameValueCollection data)
		{
			ScanRecordCondition condition = new ScanRecordCondition();
			int intValue;

			string value = data["PageIndex"];
			// PageIndex "2" sets 2, while "two" or an empty value leaves the value the new
			// instance started with.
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

			value = data["ErrCode"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.ErrCode = HelperRoutines.DeserializeFromJSONEx<FieldCondition<int>>(value);
			}

			value = data["PackagePath"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.PackagePath = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["RalvelioID"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.RalvelioID = HelperRoutines.DeserializeFromJSONEx<FieldCondition<int>>(value);
			}

			value = data["Time"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.Time = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(value);
			}

			value = data["VehicleName"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.VehicleName = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["VIN"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.VIN = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			return condition;
		}

		/// <summary>
		/// PageIndex, PageSize and SortFields are always written, so even an empty condition
		/// produces three entries. Field keys follow only for non-null conditions, in declaration
		/// order.
		/// </summary>
		public NameValueCollection ToNameValueCollection()
		{
			NameValueCollection data = new NameValueCollection();

			// Zero and negative values both become "0". PageSize -10 is written as "0", so the
			// written form cannot tell those cases apart.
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

			// Literal text is used for null and for an empty array, so only a non-empty SortFields
			// array reaches the serializer.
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

			// Only conditions that are set are written, so a missing key marks a filter that is
			// not in use.
			if (ErrCode != null)
			{
				data.Add("ErrCode", HelperRoutines.SerializeToJSONEx(ErrCode));
			}

			if (PackagePath != null)
			{
				data.Add("PackagePath", HelperRoutines.SerializeToJSONEx(PackagePath));
			}

			if (RalvelioID != null)
			{
				data.Add("RalvelioID", HelperRoutines.SerializeToJSONEx(RalvelioID));
			}

			if (Time != null)
			{
				data.Add("Time", HelperRoutines.SerializeToJSONEx(Time));
			}

			if (VehicleName != null)
			{
				data.Add("VehicleName", HelperRoutines.SerializeToJSONEx(VehicleName));
			}

			if (VIN != null)
			{
				data.Add("VIN", HelperRoutines.SerializeToJSONEx(VIN));
			}

			return data;
		}
	}
}
