/*
 * Search condition for padotaconfig documents, with one FieldCondition per model property: model,
 * settings and allowota.
 */
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals.Data
{
    public class padotaconfigCondition : DataSearchCondition
    {
		public FieldCondition<string> model { get; set; }
		public FieldCondition<string> settings { get; set; }
		public FieldCondition<bool> allowota { get; set; }
	
    }
}
