/*
 * Search condition for per-day OTA counters, with one FieldCondition for each padotaperdayModel
 * field: model, day, and the oknum, fnum and reqnum counts.
 */
using System;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data
{
    public class padotaperdayCondition : DataSearchCondition
    {
		public FieldCondition<string> model { get; set; }
		public FieldCondition<DateTime> day { get; set; }
		public FieldCondition<int> oknum { get; set; }
		public FieldCondition<int> fnum { get; set; }
		public FieldCondition<int> reqnum { get; set; }
	
    }
}
