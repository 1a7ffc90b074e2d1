/*
 * Parses search criteria for early warning notice rules from a NameValueCollection. It reads
 * paging from integer text, sorting from a JSON array of SortField, and one serial-number-prefix
 * filter from a JSON-encoded FieldCondition<string>.
 */
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.SearchCondition.RiskControl
{
	/// <summary>
	/// EarlyWarningNoticeRule - 查询条件模型
	/// </summary>
	public class EarlyWarningNoticeRuleCondition : DataSearchCondition
	{
		/// <summary>
        /// SerialNoPrefix - 序列号前缀
		/// </summary>
		/// <value>The SerialNoPrefix</value>
		public FieldCondition<string> SerialNoPrefix { get; set; }

        /// <summary>
        /// Converts the data from <see cref="System.Collections.Specialized.NameValueCollection"/>.
        /// </summary>
        /// <param name="data">Original data.</param>
        /// <returns>The <see cref="Mirorel.Portals.Data.SearchCondition.RiskControl.EarlyWarningNoticeRuleCondition"/> instance.</returns>
        public static EarlyWarningNoticeRuleCondition FromNameValueCollection(NameValueCollection data)
        {
            EarlyWarningNoticeRuleCondition condition = new EarlyWarningNoticeRuleCondition();

        	int intTemp;
        	var fieldString = data["PageIndex"];
        	// Only whole numbers in int range are taken; an empty, absent or non-numeric value
        	// leaves PageIndex at its initial value.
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
				condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(fieldString);
			}

			fieldString = data["SerialNoPrefix"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				// The value must be JSON for a whole FieldCondition, not the bare prefix text; an
				// absent or empty key leaves SerialNoPrefix null.
				condition.SerialNoPrefix = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

            return condition;
        }
	}
}
