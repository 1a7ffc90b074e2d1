/*
 * Search condition for OTA status records, with one FieldCondition per padotastatModel field: sno,
 * model, both versions, start and end times, and state.
 */
using System;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data
{
    public class padotastatCondition : DataSearchCondition
    {
		public FieldCondition<string> sno { get; set; }
		public FieldCondition<string> model { get; set; }
		public FieldCondition<string> verfrm { get; set; }
		public FieldCondition<string> verto { get; set; }
		public FieldCondition<DateTime> start { get; set; }
		public FieldCondition<DateTime> end { get; set; }
		public FieldCondition<string> stat { get; set; }
	
    }
}
