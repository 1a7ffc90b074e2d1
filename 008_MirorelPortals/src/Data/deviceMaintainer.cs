/*
 * Maintains device rows keyed by sno through the DataMaintainer base. Single adds and batch adds
 * both look for an existing sno first, and return false without inserting when they find one. Get
 * returns null rather than an empty array. SetFieldsNull clears chosen columns of one device,
 * found by sno.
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
	class deviceMaintainer : DataMaintainer, IdeviceMaintainer
	{
		public deviceMaintainer(string accesserName)
		    : base(accesserName)
        {
        }

		public device[] Get(DeviceCondition condition)
        {
            var records = this.GetRecords<device>((row) => (device)row, "device", condition);
            if (records == null || records.Count == 0)
            {
                return null;
            }
			return records.ToArray();
        }
		
        public bool Add(device data)
        {
		    // Backslashes and quotes are escaped because sno is built into the SQL text; a null sno becomes
		    // an empty string.
		    var existed = this.GetRecords<device>((row) => (device)row, "device", "sno='" + (data.sno + string.Empty).Replace("\\", "\\\\").Replace("'", "''") + "'").FirstOrDefault();
            if (existed != null)
            {
                return false;
            }
            return this.Add<device>(data);
        }

        public bool Update(device data)
        {
            return base.Update<device>(data);
        }

        public  bool AddRange(device[] data)
        {
            // Only one row is fetched because just the total is needed. The IN condition lists
            // every sno in the batch, so a single stored sno rejects the whole batch and nothing
            // is inserted.
            var condition = new DeviceCondition() { PageIndex = 1, PageSize = 1 };
            condition.sno = new FieldCondition<string>() { ComparePattern = ComparePatterns.IN, Field = "sno", Values = data.Select(d => d.sno).ToArray() };
            // The returned array is ignored; condition.Total, read after this call, decides.
            this.Get(condition);
            if (condition.Total > 0)
            {
                return false;
            }

            return this.AddRange<device>(data);
        }
		
		 public bool Remove(device data)
        {
            return this.Delete<device>(data);
        }

         public bool SetFieldsNull(string sno, string[] fields)
         {
            // An empty sno or an empty field list returns false before any SQL is built.
            if (string.IsNullOrEmpty(sno)||fields==null||fields.Length==0)
            {
                return false;
            }

            var where = "sno='" + sno.Replace("\\", "\\\\").Replace("'", "''") + "'";
            // Returns true only when at least one row was changed, so an unknown sno gives false.
            return this.SetFieldsNull("device", fields, where) > 0;
         }
	}
}
