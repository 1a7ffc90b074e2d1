/*
 * Search filter for VIN report queries, with one optional FieldCondition for each VINReportModel
 * field except vinpic. Paging and sorting come from DataSearchCondition.
 */
using System;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data.NoSql
{
    public class VINReportCondition : DataSearchCondition
    {
        public FieldCondition<string> sno { get; set; }
        public FieldCondition<string> vin { get; set; }
        public FieldCondition<string> carmodel { get; set; }
        public FieldCondition<string> carserie { get; set; }
        public FieldCondition<string> carstyle { get; set; }
        public FieldCondition<string> caroutput { get; set; }
        public FieldCondition<string> carnameplate { get; set; }
        /// <summary>
        /// Filtered as a non-nullable DateTime, although the model's dt is nullable.
        /// </summary>
        public FieldCondition<DateTime> dt { get; set; }
    }
}
