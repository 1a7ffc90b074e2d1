/*
 * Filter for early-warning position searches, built from name/value pairs by
 * FromNameValueCollection. PageIndex and PageSize are parsed as integers. SortFields, Code, Status
 * and CompanyName are each read as JSON and deserialized by HelperRoutines. Absent or empty
 * entries leave their property untouched, so a caller can send only the filters it needs.
 */
using Newtonsoft.Json;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.SearchCondition.RiskControl
{
  public   class EarlyWarningPositionCondition : DataSearchCondition
    {

      public FieldCondition<string> Code { get; set; }

      public FieldCondition<string> CompanyName { get; set; }
 
      public FieldCondition<string> Status { get; set; }

      /// <summary>
      /// data must not be null. Exceptions thrown by the JSON deserializer are not caught here.
      /// </summary>
      public static EarlyWarningPositionCondition FromNameValueCollection(NameValueCollection data)
      {
          EarlyWarningPositionCondition ret = new EarlyWarningPositionCondition();
          int tmpInt;

          string str = data["PageIndex"];
          // The NameValueCollection indexer joins repeated keys with commas: PageIndex=2 sent
          // twice reads as "2,2", which fails TryParse and is ignored.
          if (!string.IsNullOrEmpty(str) && int.TryParse(str, out tmpInt))
          {
              ret.PageIndex = tmpInt;
          }

          str = data["PageSize"];
          if (!string.IsNullOrEmpty(str) && int.TryParse(str, out tmpInt))
          {
              ret.PageSize = tmpInt;
          }

          str = data["SortFields"];
          if (!string.IsNullOrEmpty(str))
          {
              ret.SortFields = HelperRoutines.DeserializeFromJSONEx<SortField[]>(str);
          }

          str = data["Code"];
          if (!string.IsNullOrEmpty(str))
          {
              ret.Code = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(str);
          }
          // Keys are read independently, so their order in the collection does not matter.
          str = data["Status"];
          if (!string.IsNullOrEmpty(str))
          {
              ret.Status = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(str);
          }
          str = data["CompanyName"];
          if (!string.IsNullOrEmpty(str))
          {
              ret.CompanyName = HelperRoutines.DeserializeFromJSONEx<FieldCondition<string>>(str);
          }
          return ret;
      }
      
    }
}
