/*
 * Abstract query criteria holding paging, a sort field and order, and a Total count.
 */
namespace Mirorel.Enterprise
{
	public abstract class SearchConditions
	{
		public int PageIndex { get; set; }
		public int PageSize { get; set; }		
        public string SortField { get; set; }
        public int SortOrder { get; set; }
        public long Total { get; set; }
	}
}
