/*
 * Maintains ota_profile rows keyed by sno through the DataMaintainer base, with the same flow as
 * the device maintainer. Get returns null for no match. Add and AddRange refuse any sno already
 * stored. Update and Remove pass straight to the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Linq.Expressions;
using System.Data;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using Mirorel.Portals.Data;

namespace Mirorel.Portals.Data
{
	class ota_profileMaintainer : DataMaintainer, Iota_profileMaintainer
	{
		public ota_profileMaintainer(string accesserName)
		    : base(accesserName)
        {
        }
		
		public ota_profile[] Get(OtaProfileCondition condition)
        {
            var records = this.GetRecords<ota_profile>((row) => (ota_profile)row, "ota_profile", condition);
            if (records == null || records.Count == 0)
            {
                // Callers get null rather than an empty array when nothing matches.
                return null;
            }
			return records.ToArray();
        }
		
        public bool Add(ota_profile data)
        {
            // Backslashes and quotes are escaped for the inline SQL filter, and a null sno becomes empty.
            var existed = this.GetRecords<ota_profile>((row) => (ota_profile)row, "ota_profile", "sno='" + (data.sno + string.Empty).Replace("\\", "\\\\").Replace("'", "''") + "'").FirstOrDefault();
            if (existed != null)
            {
                return false;
            }
            // Reached only when no row with this sno exists.
            return this.Add<ota_profile>(data);
        }

        public bool Update(ota_profile data)
        {

            return base.Update<ota_profile>(data);
        }

        public bool AddRange(ota_profile[] data)
        {
            // PageSize 1 keeps the probe small because only Total is read. Any stored sno in the
            // batch makes the whole call return false with nothing inserted.
            var condition = new OtaProfileCondition() { PageIndex = 1, PageSize = 1 };
            condition.sno = new FieldCondition<string>() { ComparePattern = ComparePatterns.IN, Field = "sno", Values = data.Select(d => d.sno).ToArray() };
            this.Get(condition);
            if (condition.Total > 0)
            {
                return false;
            }

            return this.AddRange<ota_profile>(data);
        }
		
		 public bool Remove(ota_profile data)
        {
            return this.Delete<ota_profile>(data);
        }
	}
}
