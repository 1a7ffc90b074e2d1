/*
 * Plain VIN report fields, shared by the stored VINReport and by the VINReportMaintainer writes.
 * dt is nullable so that an absent date is skipped on upsert.
 */
using System;

namespace Mirorel.Portals.Data.NoSql
{
    public class VINReportModel
    {
        public string sno { get; set; }
        public string vin { get; set; }
        public string carmodel { get; set; }
        public string carserie { get; set; }
        public string carstyle { get; set; }
        public string caroutput { get; set; }
        public string carnameplate { get; set; }
        public string vinpic { get; set; }
        public DateTime? dt { get; set; }
    }
}
