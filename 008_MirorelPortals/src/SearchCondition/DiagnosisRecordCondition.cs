/*
 * Carries a diagnosis-record search (paging, sort order and one optional FieldCondition per
 * searchable column) to and from a flat string key/value collection. FromNameValueCollection
 * parses the paging keys as plain integers and reads every other key as JSON. Absent keys are left
 * untouched. ToNameValueCollection always writes paging and sort order, and writes each field
 * condition only when it is set. Both methods use the same key names, so a key renamed in one must
 * be renamed in the other.
 */
using System;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using MongoDB.Driver;

namespace Mirorel.Portals.SearchCondition
{
	public class DiagnosisRecordCondition : DataSearchCondition
	{
		/// <summary>
		/// VIN
		/// </summary>
		public FieldCondition<string> VIN { get; set; }

		/// <summary>
		/// 车辆名称
		/// </summary>
		public FieldCondition<string> VehicleName { get; set; }

		/// <summary>
		/// 诊断日期
		/// </summary>
		public FieldCondition<DateTime> Time { get; set; }

		public FieldCondition<string> OrgId { get; set; }

		/// <summary>
		/// 工作站序列号
		/// </summary>
		public FieldCondition<string> Workstation { get; set; }

		public FieldCondition<string> SerialNo { get; set; }

		/// <summary>
		/// Throws NullReferenceException when data is null, because its indexer is used directly. A
		/// missing or empty key leaves the matching property as the new instance started, so an
		/// empty collection yields an unfiltered condition.
		/// </summary>
		public static DiagnosisRecordCondition FromNameValueCollection(NameValueCollection data)
		{
			DiagnosisRecordCondition condition = new DiagnosisRecordCondition();
			int intValue;

			string value = data["PageIndex"];
			// NameValueCollection joins repeated keys with commas. PageIndex sent twice as 1 and 2
			// therefore reads as "1,2", fails TryParse and is skipped like any other non-number.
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

			value = data["VIN"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.VIN = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["VehicleName"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.VehicleName = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["OrgId"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.OrgId = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["Workstation"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.Workstation = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			value = data["Time"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.Time = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(value);
			}

			value = data["SerialNo"];
			if (!string.IsNullOrEmpty(value))
			{
				condition.SerialNo = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(value);
			}

			return condition;
		}

		/// <summary>
		/// Page values of zero or below are written as "0". PageIndex -4 goes out as "0" and reads
		/// back as 0, not -4.
		/// </summary>
		public NameValueCollection ToNameValueCollection()
		{
			NameValueCollection data = new NameValueCollection();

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

			// Null and empty arrays stay distinct in the written text: null becomes the literal
			// null, a zero-length array becomes [], and only a non-empty array goes through the
			// serializer.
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

			// An unset field condition adds no key, and FromNameValueCollection treats an absent
			// key as "leave unset".
			if (VIN != null)
			{
				data.Add("VIN", HelperRoutines.SerializeToJSONEx(VIN));
			}

			if (VehicleName != null)
			{
				data.Add("VehicleName", HelperRoutines.SerializeToJSONEx(VehicleName));
			}

			if (OrgId != null)
			{
				data.Add("OrgId", HelperRoutines.SerializeToJSONEx(OrgId));
			}

			if (Workstation != null)
			{
				data.Add("Workstation", HelperRoutines.SerializeToJSONEx(Workstation));
			}

			if (Time != null)
			{
				data.Add("Time", HelperRoutines.SerializeToJSONEx(Time));
			}

			if (SerialNo != null)
			{
				data.Add("SerialNo", HelperRoutines.SerializeToJSONEx(SerialNo));
			}

			return data;
		}
	}
}
