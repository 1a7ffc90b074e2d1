/*
 * Stores and looks up svcard rows through the DataMaintainer base, using the accessor name given
 * at construction. Get runs a search condition against the svcard table. Add inserts only after a
 * lookup by cid finds no row. Update passes straight to the base.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Mirorel.Enterprise.Data;
using Mirorel.Portals.SearchCondition;
using Mirorel.Portals.Data;

namespace Mirorel.Portals.Data
{
	class SvcardMaintainer : DataMaintainer, ISvcardMaintainer
	{
		public SvcardMaintainer(string accesserName)
		    : base(accesserName)
        {
        }
		
		public svcard[] Get(SvcardCondition condition)
        {
            var records = this.GetRecords<svcard>((row) => (svcard)row, "svcard", condition);
            if (records == null || records.Count == 0)
            {
                // When nothing matches, the result is null rather than an empty array, so callers
                // must check for null.
                return null;
            }
			return records.ToArray();
        }
		
        /// <summary>
        /// Returns false when a card with this cid exists. Backslashes and quotes in cid are escaped for the SQL
        /// filter.
        /// </summary>
        public bool Add(svcard data)
        {
            // For cid a'b\c the filter becomes cid='a''b\\c', and a null cid is matched as ''.
            var existed = this.GetRecords<svcard>((row) => (svcard)row, "svcard", "cid='" + (data.cid + string.Empty).Replace("\\", "\\\\").Replace("'", "''") + "'").FirstOrDefault();
            if (existed != null)
            {
                return false;
            }
            return this.Add<svcard>(data);
        }

        public bool Update(svcard data)
        {
            return base.Update<svcard>(data);
        }
	}
}
