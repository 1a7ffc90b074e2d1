/*
 * Carries the filters for querying upgrade records and converts them to and from a
 * NameValueCollection of strings. FromNameValueCollection reads the paging values as integers, the
 * sort fields as a JSON array and each filter as a JSON-encoded FieldCondition stored under a key
 * equal to the property name. ToNameValueCollection writes the same keys back. The inherited
 * PageIndex, PageSize and SortFields always appear in its output, while a filter key appears only
 * when its condition is set, so a condition can be carried as plain string pairs.
 */
using System;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.SearchCondition
{
	/// <summary>
	/// 升级记录 - 查询条件模型
	/// </summary>
	public class PackageUpgradeRecordCondition : DataSearchCondition
	{
		/// <summary>
        /// SerialNo - 设备序列号
		/// </summary>
		/// <value>The SerialNo</value>
		public FieldCondition<string> SerialNo { get; set; }

		/// <summary>
        /// DeviceModel - 设备型号
		/// </summary>
		/// <value>The DeviceModel</value>
		public FieldCondition<string> DeviceModel { get; set; }

		/// <summary>
        /// AppVersion - 软件版本
		/// </summary>
		/// <value>The AppVersion</value>
		public FieldCondition<string> AppVersion { get; set; }

		/// <summary>
        /// PackageCode - 升级包编码
		/// </summary>
		/// <value>The PackageCode</value>
		public FieldCondition<string> PackageCode { get; set; }

		/// <summary>
        /// LanguageCode - 语种编码
		/// </summary>
		/// <value>The LanguageCode</value>
		public FieldCondition<string> LanguageCode { get; set; }

		/// <summary>
        /// OriginVersion - 升级前版本
		/// </summary>
		/// <value>The OriginVersion</value>
		public FieldCondition<string> OriginVersion { get; set; }

		/// <summary>
        /// DestVersion - 升级后版本
		/// </summary>
		/// <value>The DestVersion</value>
		public FieldCondition<string> DestVersion { get; set; }

		/// <summary>
        /// StartTime - 开始时间
		/// </summary>
		/// <value>The StartTime</value>
		public FieldCondition<DateTime> StartTime { get; set; }

		/// <summary>
        /// EndTime - 结束时间
		/// </summary>
		/// <value>The EndTime</value>
		public FieldCondition<DateTime> EndTime { get; set; }

		/// <summary>
        /// Status - 升级状态
		/// </summary>
		/// <value>The Status</value>
		public FieldCondition<int> Status { get; set; }

		/// <summary>
        /// PartialUpgrade - 是否部分升级
		/// </summary>
		/// <value>The PartialUpgrade</value>
		public FieldCondition<int> PartialUpgrade { get; set; }

		/// <summary>
        /// Remark - 备注
		/// </summary>
		/// <value>The Remark</value>
		public FieldCondition<string> Remark { get; set; }

		/// <summary>
        /// CreateTime - 到服务器时间
		/// </summary>
		/// <value>The CreateTime</value>
		public FieldCondition<DateTime> CreateTime { get; set; }

        /// <summary>
        /// Converts the data from <see cref="System.Collections.Specialized.NameValueCollection"/>.
        /// </summary>
        /// <param name="data">Original data.</param>
        /// <returns>The <see cref="Mirorel.Portals.Data.SearchCondition.PackageUpgradeRecordCondition"/> instance.</returns>
        public static PackageUpgradeRecordCondition FromNameValueCollection(NameValueCollection data)
        {
            // Starts from a new instance, so any absent or empty key, and any paging value that
            // int.TryParse rejects, leaves the matching property at its initial value instead of
            // raising an error.
            PackageUpgradeRecordCondition condition = new PackageUpgradeRecordCondition();

        	int intTemp;
        	var fieldString = data["PageIndex"];
        	// The empty check runs first and short-circuits. int.TryParse then accepts only a
        	// whole number in int range, so "3" sets PageIndex to 3 while "abc", "2.5" or
        	// "99999999999" leave it unchanged. A negative value such as "-1" is accepted and
        	// stored as is.
        	if(false == string.IsNullOrEmpty(fieldString) && int.TryParse(fieldString, out intTemp))
			{
				condition.PageIndex = intTemp;
			}

			fieldString = data["PageSize"];
			if(false == string.IsNullOrEmpty(fieldString) && int.TryParse(fieldString, out intTemp))
			{
				condition.PageSize = intTemp;
			}

			// SortFields must arrive as a JSON array of SortField. Unlike the paging values it
			// gets no parse check, so what happens with malformed text depends on
			// HelperRoutines.DeserializeFromJSONEx.
			fieldString = data["SortFields"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(fieldString);
			}

			fieldString = data["SerialNo"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				// Each filter value is itself a JSON document describing a whole
				// FieldCondition<string>, not the bare serial number; the key name matches the one
				// ToNameValueCollection writes.
				condition.SerialNo = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["DeviceModel"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.DeviceModel = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["AppVersion"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.AppVersion = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["PackageCode"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.PackageCode = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["LanguageCode"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.LanguageCode = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["OriginVersion"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.OriginVersion = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["DestVersion"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.DestVersion = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["StartTime"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				// StartTime, EndTime and CreateTime decode as FieldCondition<DateTime>, and Status
				// and PartialUpgrade as FieldCondition<int>, so the JSON under those keys must
				// carry values of those types.
				condition.StartTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(fieldString);
			}

			fieldString = data["EndTime"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.EndTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(fieldString);
			}

			fieldString = data["Status"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.Status = HelperRoutines.DeserializeFromJSONEx<FieldCondition<int>>(fieldString);
			}

			fieldString = data["PartialUpgrade"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.PartialUpgrade = HelperRoutines.DeserializeFromJSONEx<FieldCondition<int>>(fieldString);
			}

			fieldString = data["Remark"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.Remark = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["CreateTime"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.CreateTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(fieldString);
			}

            return condition;
        }
        /// <summary>
        /// Converts the data to the <see cref="NameValueCollection"/> instance.
        /// </summary>
        public NameValueCollection ToNameValueCollection()
        {
            // Builds the reverse of FromNameValueCollection. The paging and sorting keys are
            // written unconditionally, so even a new instance yields at least PageIndex, PageSize
            // and SortFields.
            NameValueCollection nameValues = new NameValueCollection();

            // Zero and negative page indexes are both written as "0", so a PageIndex of -5 comes
            // back as 0 after a round trip through FromNameValueCollection.
            if (this.PageIndex <= 0)
            {
                nameValues.Add("PageIndex", "0");
            }
            else
            {
                nameValues.Add("PageIndex", this.PageIndex.ToString());
            }
            // Same clamp for PageSize: -1 or 0 is written as "0", while 20 is written as "20".
            if (this.PageSize <= 0)
            {
                nameValues.Add("PageSize", "0");
            }
            else
            {
                nameValues.Add("PageSize", this.PageSize.ToString());
            }
            // Null and empty arrays get fixed literals: null becomes the JSON text null and an
            // empty array becomes []. The key is therefore never missing, and
            // FromNameValueCollection sees a non-empty string in both cases; only a non-empty
            // array goes through the serializer.
            if (this.SortFields == null)
            {
                nameValues.Add("SortFields", "null");
            }
            else if (this.SortFields.Length == 0)
            {
                nameValues.Add("SortFields", "[]");
            }
            else
            {
                nameValues.Add("SortFields", HelperRoutines.SerializeToJSONEx(this.SortFields, includeNull: true, unescaped: false));
            }

			// From here each filter is added only when set, so a null condition produces no key,
			// and FromNameValueCollection leaves that property null on the way back.
			if(this.SerialNo != null)
			{
				nameValues.Add("SerialNo", HelperRoutines.SerializeToJSONEx(this.SerialNo, includeNull: true, unescaped: false));
			}

			if(this.DeviceModel != null)
			{
				nameValues.Add("DeviceModel", HelperRoutines.SerializeToJSONEx(this.DeviceModel, includeNull: true, unescaped: false));
			}

			if(this.AppVersion != null)
			{
				nameValues.Add("AppVersion", HelperRoutines.SerializeToJSONEx(this.AppVersion, includeNull: true, unescaped: false));
			}

			if(this.PackageCode != null)
			{
				nameValues.Add("PackageCode", HelperRoutines.SerializeToJSONEx(this.PackageCode, includeNull: true, unescaped: false));
			}

			if(this.LanguageCode != null)
			{
				nameValues.Add("LanguageCode", HelperRoutines.SerializeToJSONEx(this.LanguageCode, includeNull: true, unescaped: false));
			}

			if(this.OriginVersion != null)
			{
				nameValues.Add("OriginVersion", HelperRoutines.SerializeToJSONEx(this.OriginVersion, includeNull: true, unescaped: false));
			}

			if(this.DestVersion != null)
			{
				nameValues.Add("DestVersion", HelperRoutines.SerializeToJSONEx(this.DestVersion, includeNull: true, unescaped: false));
			}

			if(this.StartTime != null)
			{
				nameValues.Add("StartTime", HelperRoutines.SerializeToJSONEx(this.StartTime, includeNull: true, unescaped: false));
			}

			if(this.EndTime != null)
			{
				nameValues.Add("EndTime", HelperRoutines.SerializeToJSONEx(this.EndTime, includeNull: true, unescaped: false));
			}

			if(this.Status != null)
			{
				nameValues.Add("Status", HelperRoutines.SerializeToJSONEx(this.Status, includeNull: true, unescaped: false));
			}

			if(this.PartialUpgrade != null)
			{
				nameValues.Add("PartialUpgrade", HelperRoutines.SerializeToJSONEx(this.PartialUpgrade, includeNull: true, unescaped: false));
			}

			if(this.Remark != null)
			{
				nameValues.Add("Remark", HelperRoutines.SerializeToJSONEx(this.Remark, includeNull: true, unescaped: false));
			}

			if(this.CreateTime != null)
			{
				nameValues.Add("CreateTime", HelperRoutines.SerializeToJSONEx(this.CreateTime, includeNull: true, unescaped: false));
			}

            return nameValues;
        }
	}
}
