/*
 * Obsolete abstract result page: subclasses supply the Data array, while total and paging live
 * here.
 */
using System;

namespace Mirorel.Enterprise
{
	[Obsolete("use DataSearchResult")]
	public abstract class SearchResult<T>
	{
		public abstract T[] Data { get; set; }
		public int Total { get; set; }
		public int PageIndex { get; set; }
		public int PageSize { get; set; }
	}
}
