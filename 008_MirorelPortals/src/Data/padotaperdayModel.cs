/*
 * Daily OTA counts for one model; the nullable members let AddOrUpdate tell an absent count from
 * zero.
 */
using System;

namespace Mirorel.Portals.Data
{
    public class padotaperdayModel
    {
		public string  model { get; set; }
		public DateTime? day { get; set; }
		public int? oknum { get; set; }
		public int? fnum { get; set; }
		public int? reqnum { get; set; }

	
    }
}
