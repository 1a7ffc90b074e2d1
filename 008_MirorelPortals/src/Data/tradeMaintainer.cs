/*
 * Maintains trade rows keyed by tid through the DataMaintainer base. Get returns null when nothing
 * matches. Add looks up the tid and returns false if it is already stored. AddRange refuses the
 * whole batch when any of its tids is stored. Update and Remove defer to the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.Portals.SearchCondition;
using Mirorel.Portals.Data;

namespace Mirorel.Portals.Data
{
	class tradeMaintainer : DataMaintainer, ItradeMaintainer
	{
		public tradeMaintainer(string accesserName)
		    : base(accesserName)
        {
        }
		
		public trade[] Get(TradeSearchCondition condition)
        {
            var records = this.GetRecords<trade>((row) => (trade)row, "trade", condition);
            if (records == null || records.Count == 0)
            {
                return null;
            }
			return records.ToArray();
        }
		
        /// <summary>
        /// Duplicate tid returns false. Backslashes and quotes are escaped because tid is placed into the SQL text.
        /// </summary>
        public bool Add(trade data)
        {
            var existed = this.GetRecords<trade>((row) => (trade)row, "trade", "tid='" + (data.tid + string.Empty).Replace("\\", "\\\\").Replace("'", "''") + "'").FirstOrDefault();
            if (existed != null)
            {
                return false;
            }
            // Reached only when the lookup found no trade with this tid; a null tid was looked up
            // as ''.
            return this.Add<trade>(data);
        }

        public bool Update(trade data)
        {
            return base.Update<trade>(data);
        }

        public bool AddRange(trade[] data)
        {
            // Only Total is read after Get, so one row per page is enough. The IN list holds every
            // tid of the batch, and any hit stops the insert.
            var condition = new TradeSearchCondition() { PageIndex = 1, PageSize = 1 };
            condition.tid = new FieldCondition<string>() { ComparePattern = ComparePatterns.IN, Field = "tid", Values = data.Select(d => d.tid).ToArray() };
            this.Get(condition);
            if (condition.Total > 0)
            {
                return false;
            }

            return this.AddRange<trade>(data);
        }

		public bool Remove(trade data)
        {
            return this.Delete<trade>(data);
        }

	}
}
