/*
 * Holds the filters for searching profile functions and translates them between a
 * NameValueCollection of strings and typed FieldCondition values. FromNameValueCollection fills
 * paging from integer text, sorting from a JSON array and every filter from a JSON string stored
 * under a key named exactly like the property. ToNameValueCollection emits those same keys, so
 * each method writes or reads the keys the other uses. Paging and sorting keys are always written;
 * filter keys are written only for conditions that are set.
 */
using System;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.SearchCondition
{
	/// <summary>
	/// ProfileFunction - 查询条件模型
	/// </summary>
	public class ProfileFunctionCondition : DataSearchCondition
	{
		/// <summary>
        /// 功能名称
		/// </summary>
		/// <value>The 功能名称</value>
		public FieldCondition<string> Name { get; set; }

		/// <summary>
        /// 硬件设备
		/// </summary>
		/// <value>The 硬件设备</value>
		public FieldCondition<string> SerialNos { get; set; }

		/// <summary>
        /// 语言类型
		/// </summary>
		/// <value>The 语言类型</value>
		public FieldCondition<string> LanguageCodes { get; set; }

		/// <summary>
        /// 软件车型
		/// </summary>
		/// <value>The 软件车型</value>
		public FieldCondition<string> FunctionCodes { get; set; }

		/// <summary>
        /// Description - 描述
		/// </summary>
		/// <value>The Description</value>
		public FieldCondition<string> Description { get; set; }

		/// <summary>
        /// EnableFlag - 启用标识
		/// </summary>
		/// <value>The EnableFlag</value>
		public FieldCondition<int> EnableFlag { get; set; }

		/// <summary>
        /// Creator - 创建人
		/// </summary>
		/// <value>The Creator</value>
		public FieldCondition<string> Creator { get; set; }

		/// <summary>
        /// CreatedTime - 创建时间
		/// </summary>
		/// <value>The CreatedTime</value>
		public FieldCondition<DateTime> CreatedTime { get; set; }

		/// <summary>
        /// 最后修改人
		/// </summary>
		/// <value>The 最后修改人</value>
		public FieldCondition<string> LastModifier { get; set; }

		/// <summary>
        /// 最后修改时间
		/// </summary>
		/// <value>The 最后修改时间</value>
		public FieldCondition<DateTime> LastModificationTime { get; set; }

        /// <summary>
        /// Converts the data from <see cref="System.Collections.Specialized.NameValueCollection"/>.
        /// </summary>
        /// <param name="data">Original data.</param>
        /// <returns>The <see cref="Mirorel.Portals.Data.SearchCondition.ProfileFunctionCondition"/> instance.</returns>
        public static ProfileFunctionCondition FromNameValueCollection(NameValueCollection data)
        {
            // Properties whose key is missing or empty in data keep their initial values; the
            // IsNullOrEmpty checks skip such keys before any parsing.
            ProfileFunctionCondition condition = new ProfileFunctionCondition();

        	int intTemp;
        	var fieldString = data["PageIndex"];
        	// A value that is not a whole number in int range, such as "1.5" or "ten", fails
        	// TryParse and is skipped. "-2" is accepted and stored unchanged; clamping to zero
        	// happens only when writing back.
        	if(false == string.IsNullOrEmpty(fieldString) && int.TryParse(fieldString, out intTemp))
			{
				condition.PageIndex = intTemp;
			}

			fieldString = data["PageSize"];
			if(false == string.IsNullOrEmpty(fieldString) && int.TryParse(fieldString, out intTemp))
			{
				condition.PageSize = intTemp;
			}

			fieldString = data["SortFields"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				// The texts "null" and "[]" that ToNameValueCollection writes both pass the empty
				// check and reach the deserializer.
				condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(fieldString);
			}

			fieldString = data["Name"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.Name = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["SerialNos"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				// Despite their plural names, SerialNos, LanguageCodes and FunctionCodes are each
				// decoded as a single FieldCondition<string>, not as an array.
				condition.SerialNos = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["LanguageCodes"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.LanguageCodes = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["FunctionCodes"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.FunctionCodes = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["Description"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.Description = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["EnableFlag"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				// EnableFlag is the only int filter here, so its JSON must describe a
				// FieldCondition<int>.
				condition.EnableFlag = HelperRoutines.DeserializeFromJSONEx<FieldCondition<int>>(fieldString);
			}

			fieldString = data["Creator"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.Creator = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["CreatedTime"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				// CreatedTime, and LastModificationTime below, decode as FieldCondition<DateTime>.
				condition.CreatedTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(fieldString);
			}

			fieldString = data["LastModifier"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.LastModifier = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

			fieldString = data["LastModificationTime"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.LastModificationTime = HelperRoutines.DeserializeFromJSONEx<FieldCondition<DateTime>>(fieldString);
			}

            return condition;
        }
        /// <summary>
        /// Converts the data to the <see cref="NameValueCollection"/> instance.
        /// </summary>
        public NameValueCollection ToNameValueCollection()
        {
            NameValueCollection nameValues = new NameValueCollection();

            // Non-positive PageIndex and PageSize are written as "0"; for example PageSize = -10
            // is sent as "0", and a later FromNameValueCollection call reads back 0.
            if (this.PageIndex <= 0)
            {
                nameValues.Add("PageIndex", "0");
            }
            else
            {
                nameValues.Add("PageIndex", this.PageIndex.ToString());
            }
            if (this.PageSize <= 0)
            {
                nameValues.Add("PageSize", "0");
            }
            else
            {
                nameValues.Add("PageSize", this.PageSize.ToString());
            }
            // SortFields always gets a key: null becomes the text null, an empty array becomes [],
            // and only a non-empty array goes through SerializeToJSONEx.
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

			// A null filter adds no key, so after a round trip that filter is null again; a filter
			// that is set is written as a JSON string of the whole FieldCondition.
			if(this.Name != null)
			{
				nameValues.Add("Name", HelperRoutines.SerializeToJSONEx(this.Name, includeNull: true, unescaped: false));
			}

			if(this.SerialNos != null)
			{
				nameValues.Add("SerialNos", HelperRoutines.SerializeToJSONEx(this.SerialNos, includeNull: true, unescaped: false));
			}

			if(this.LanguageCodes != null)
			{
				nameValues.Add("LanguageCodes", HelperRoutines.SerializeToJSONEx(this.LanguageCodes, includeNull: true, unescaped: false));
			}

			if(this.FunctionCodes != null)
			{
				nameValues.Add("FunctionCodes", HelperRoutines.SerializeToJSONEx(this.FunctionCodes, includeNull: true, unescaped: false));
			}

			if(this.Description != null)
			{
				nameValues.Add("Description", HelperRoutines.SerializeToJSONEx(this.Description, includeNull: true, unescaped: false));
			}

			if(this.EnableFlag != null)
			{
				nameValues.Add("EnableFlag", HelperRoutines.SerializeToJSONEx(this.EnableFlag, includeNull: true, unescaped: false));
			}

			if(this.Creator != null)
			{
				nameValues.Add("Creator", HelperRoutines.SerializeToJSONEx(this.Creator, includeNull: true, unescaped: false));
			}

			if(this.CreatedTime != null)
			{
				nameValues.Add("CreatedTime", HelperRoutines.SerializeToJSONEx(this.CreatedTime, includeNull: true, unescaped: false));
			}

			if(this.LastModifier != null)
			{
				nameValues.Add("LastModifier", HelperRoutines.SerializeToJSONEx(this.LastModifier, includeNull: true, unescaped: false));
			}

			if(this.LastModificationTime != null)
			{
				nameValues.Add("LastModificationTime", HelperRoutines.SerializeToJSONEx(this.LastModificationTime, includeNull: true, unescaped: false));
			}

            // A new collection on each call, with each key added once, so every key carries a
            // single value.
            return nameValues;
        }
	}
}
