/*
 * Reads search criteria for serial number configuration from a NameValueCollection: integer
 * paging, a JSON array of sort fields, and one JSON-encoded FieldCondition<string> for the serial
 * number.
 */
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.SearchCondition.RiskControl
{
	/// <summary>
	/// SerialNoConfig - 查询条件模型
	/// </summary>
	public class SerialNoConfigCondition : DataSearchCondition
	{
		/// <summary>
        /// SerialNo
		/// </summary>
		/// <value>The SerialNo</value>
		public FieldCondition<string> SerialNo { get; set; }

        /// <summary>
        /// Converts the data from <see cref="System.Collections.Specialized.NameValueCollection"/>.
        /// </summary>
        /// <param name="data">Original data.</param>
        /// <returns>The <see cref="Mirorel.Portals.Data.SearchCondition.RiskControl.SerialNoConfigCondition"/> instance.</returns>
        public static SerialNoConfigCondition FromNameValueCollection(NameValueCollection data)
        {
            SerialNoConfigCondition condition = new SerialNoConfigCondition();

        	int intTemp;
        	var fieldString = data["PageIndex"];
        	// The empty check comes before int.TryParse, so both a missing key and "" are skipped;
        	// "5" sets 5, and "5a" is ignored.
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
				// Unlike the paging values, sort fields get no parse check here; the text goes
				// straight to HelperRoutines.DeserializeFromJSONEx.
				condition.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(fieldString);
			}

			fieldString = data["SerialNo"];
			if(false == string.IsNullOrEmpty(fieldString))
			{
				condition.SerialNo = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(fieldString);
			}

            return condition;
        }
	}
}
