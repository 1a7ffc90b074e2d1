/*
 * One OTA run of a device: its sno and model, the versions it moved from and to, start and end
 * times, and a stat value named by the constants below.
 */
using System;

namespace Mirorel.Portals.Data
{
    public class padotastatModel
    {
        public const string STAT_OK = "OK";
        public const string STAT_FAIL = "FAIL";
        public const string STAT_DOING = "DOING";

		public string  sno { get; set; }
		public string  model { get; set; }
		public string  verfrm { get; set; }
		public string  verto { get; set; }
		public DateTime? start { get; set; }
		public DateTime? end { get; set; }
		public string  stat { get; set; }

		
    }
}
