/*
 * Clears the diagnosis, location and document library collections, then checks each Portals
 * MongoDB maintainer against fresh data. The checks cover merging writes keyed on a natural field,
 * counts and aggregations over diagnosis logs, records and scans, feedback handling, positions
 * keyed on device id, and the document library tables. Clearing those collections first makes the
 * exact counts hold across runs. MongoKit.Raw reads one collection directly to check what a
 * maintainer stored.
 */
using System;
using System.Linq;
using Mirorel.Portals.Data.NoSql;
using Mirorel.Portals.Data.NoSql.BaseDocRepo;
using Mirorel.Portals.Data.NoSql.LinkUpCustomer;
using Mirorel.Portals.NoSql.Diagnosis;
using Mirorel.Portals.NoSql.Location;
using Mirorel.Portals.NoSql.Scan;
using Xunit;
using static Mirorel.Tests.Portals.MongoKit;

namespace Mirorel.Tests.Portals
{
    public class DiagnosisMongoTests
    {
        [Fact]
        public void DiagnosisLogsRecordsReportsFeedbackPositionsAndDocuments()
        {
            Clear("Diagnose", "diagnoselog", "DiagnoseRecords", "ScanRecords", "vinreport", "CustomerFeedback");
            Clear("Location", "Position");
            Clear("BaseDocLib", "doc_lib", "doc_lib_temp");

            var logs = new diagnoselogMaintainer();
            var now = DateTime.Now;
            // size is beyond the Int32 range, so reading it back unchanged shows the value is kept
            // as a 64-bit number.
            Assert.True(logs.AddOrUpdate(new diagnoselogModel { rep_guid = "g1", sno = "S1", time = now, vehSysId = 7L, size = 5000000000L, content = "c" }));
            // Same rep_guid, so this merges: g1 keeps sno, time and size and gains state, and the
            // count stays at three logs.
            Assert.True(logs.AddOrUpdate(new diagnoselogModel { rep_guid = "g1", state = "done" }));
            // g2 is dated forty days back, which keeps it out of both the day and month counts
            // that follow.
            Assert.True(logs.AddOrUpdate(new diagnoselogModel { rep_guid = "g2", sno = "S1", time = now.Date.AddDays(-40), vehSysId = 7L }));
            Assert.True(logs.AddOrUpdate(new diagnoselogModel { rep_guid = "g3", sno = "S2", time = now, vehSysId = 8L }));
            Assert.Equal(3, logs.Count());
            var g1 = logs.Get(new diagnoselogCondition()).Single(l => l.rep_guid == "g1");
            Assert.Equal(new object[] { "S1", "done", 5000000000L }, new object[] { g1.sno, g1.state, g1.size });
            // Only g1 and g3 are dated today, so the day and month counts are both 2.
            Assert.Equal(2, logs.GetDayCount());
            Assert.Equal(2, logs.GetMonthCount());
            // Both of today's logs fall into one hour bucket, which the test expects to be keyed
            // by the hour of UTC time plus eight.
            var hours = logs.Get24hour();
            Assert.Equal(2, hours.Single().count);
            Assert.Equal(now.ToUniversalTime().AddHours(8).Hour, hours.Single()._id);
            // an Int64 group key reads back through DeserializeFromBSON
            var top = logs.GetTop<long?>("vehSysId");
            Assert.Equal(new object[] { 7L, 2 }, new object[] { top[0]._id, top[0].count });
            // Remove takes the rep_guid.
            Assert.True(logs.Remove("g3"));
            Assert.Equal(2, logs.Count());

            var diags = new DiagnosisRecordMaintainer();
            var rec = new DbDiagnosisRecord { VehicleName = "BMW", VIN = "V1", PlateNumber = "B-1", Time = now,
                Module = new[] { new VehicleModule { ModuleName = "ECU", TroubleCode = new[] { new TroubleCode { Code = "P1" }, new TroubleCode { Code = "P2" } } }, new VehicleModule { ModuleName = "ABS", TroubleCode = new TroubleCode[0] } } };
            Assert.True(diags.Add(rec));
            Assert.True(diags.AddRange(new[] { new DbDiagnosisRecord { VehicleName = "VW", Module = new[] { new VehicleModule { ModuleName = "ECU", TroubleCode = new[] { new TroubleCode { Code = "P3" } } } } } }));
            Assert.Equal(2, diags.Count());
            Assert.Equal(new[] { "BMW", "VW" }, diags.GetVehicles().OrderBy(v => v));
            Assert.Equal(new[] { "ABS", "ECU" }, diags.GetModules(new[] { "BMW" }).OrderBy(v => v));
            // ECU codes across both vehicles: two on the first record plus one on the second gives
            // 3.
            Assert.Equal(3, diags.GetModuleTroubleCodeNum(new[] { "BMW", "VW" }, "ECU"));
            Assert.Equal("V1", diags.Get(rec.Id.ToString()).VIN);
            // Wrapping and then unwrapping with the id round-trips the record's fields.
            Assert.Equal("B-1", DiagnosisRecordWrap.WrapWithId(rec).UnwrapWithId().PlateNumber);

            var scans = new ScanRecordMaintainer();
            var scan = new DbScanRecord { VehicleName = "BMW", SN = "S1", Time = now, Modules = new[] {
                new ModuleResult { name = "ECU", dtc = new DTCResult { err = 0, dtcs = new[] { new TroubleCode { Code = "P1" } } } },
                new ModuleResult { name = "SRS", dtc = new DTCResult { err = 1, dtcs = new[] { new TroubleCode { Code = "B1" } } } } } };
            Assert.True(scans.Add(scan));
            Assert.True(scans.AddRange(new[] { new DbScanRecord { VehicleName = "Audi", Modules = new[] { new ModuleResult { name = "ECU", dtc = new DTCResult { err = 0, dtcs = new[] { new TroubleCode(), new TroubleCode() } } } } } }));
            Assert.Equal(2, scans.Count());
            Assert.Equal(new[] { "Audi", "BMW" }, scans.GetVehicles().OrderBy(v => v));
            Assert.Equal(new[] { "ECU", "SRS" }, scans.GetModules(new[] { "BMW" }).OrderBy(v => v));
            // ECU has one code on the first scan and two on the second, giving 3; empty
            // TroubleCode objects still count.
            Assert.Equal(3, scans.GetModuleTroubleCodeNum(new[] { "BMW", "Audi" }, "ECU"));
            // SRS lists one code, but its err is 1, and the count for it is 0.
            Assert.Equal(0, scans.GetModuleTroubleCodeNum(new[] { "BMW" }, "SRS"));
            Assert.Equal("S1", scans.Get(scan.Id.ToString()).SN);

            var vins = new VINReportMaintainer();
            Assert.True(vins.Add(new VINReportModel { vin = "V1", carmodel = "X5" }));
            // AddOrUpdate on an existing vin merges, so V1 keeps carmodel and gains carserie.
            Assert.True(vins.AddOrUpdate(new VINReportModel { vin = "V1", carserie = "X" }));
            Assert.True(vins.AddOrUpdate(new VINReportModel { vin = "V2", sno = "S2" }));
            // AddRange takes VINReport items rather than VINReportModel; the raw count below shows
            // three documents, one per vin.
            Assert.True(vins.AddRange(new[] { new VINReport { vin = "V3" } }));
            var v1 = vins.Get(new VINReportCondition()).Single(v => v.vin == "V1");
            Assert.Equal(new[] { "X5", "X" }, new[] { v1.carmodel, v1.carserie });
            Assert.Equal(3, Raw("Diagnose", "vinreport").Count());

            var feedback = new CustomerFeedbackMaintainer();
            var fb = new CustomerFeedback { sno = "S1", content = "bad", imgs = new[] { "a.png" }, time = now };
            Assert.True(feedback.Add(fb));
            // Oper sets state and the operator name and stamps operTime, leaving the images as
            // added.
            Assert.True(feedback.Oper(fb.Id.ToString(), "ops", 2));
            var fb2 = feedback.Get(fb.Id.ToString());
            Assert.Equal(new object[] { 2, "ops", "a.png" }, new object[] { fb2.state, fb2.operMan, fb2.imgs[0] });
            Assert.NotNull(fb2.operTime);

            var positions = new PositionMaintainer();
            Assert.True(positions.Add(new DbPosition { DevId = "D1", City = "A" }));
            // Keyed on DevId: City is replaced and Latitude added on the existing D1 row.
            Assert.True(positions.AddOrUpdate(new DbPosition { DevId = "D1", City = "B", Latitude = 22.5 }));
            Assert.True(positions.AddRange(new[] { new DbPosition { DevId = "D2", City = "C" } }));
            var d1 = positions.Get(new PositionSearchCondition { DevId = PortalsDatabase.Eq("DevId", "D1") });
            Assert.Equal(new object[] { "B", 22.5 }, new object[] { d1.Single().City, d1.Single().Latitude });
            Assert.True(positions.Remove("D2"));
            Assert.Single(positions.Get(new PositionSearchCondition()));

            var docs = new DocLibMaintainer();
            Assert.True(docs.Add(new DbDocLib { doc_id = "d1", size = 6000000000L, cre_time = now }));
            Assert.True(docs.AddRange(new[] { new DbDocLib { doc_id = "d2" } }));
            // A batch containing a null document is refused.
            Assert.False(docs.AddRange(new DbDocLib[] { null }));
            Assert.Equal(6000000000L, docs.Get(new DocLibCondition()).Single(d => d.doc_id == "d1").size);
            var temps = new DocLibTempMaintainer();
            Assert.True(temps.Add(new DbDocLibTemp { ID = "t1", FileSize = 10, CreateTime = now }));
            Assert.True(temps.AddRange(new[] { new DbDocLibTemp { ID = "t2" } }));
            // Update writes FileSize, Progress and State on t1, with FileSize coming back as a
            // long.
            Assert.True(temps.Update(new DbDocLibTemp { ID = "t1", FileSize = 20, Progress = 0.5f, State = "down", CreateTime = now }));
            var t1 = temps.Get(new DocLibTempCondition()).Single(t => t.ID == "t1");
            Assert.Equal(new object[] { 20L, 0.5f, "down" }, new object[] { t1.FileSize, t1.Progress, t1.State });
            Assert.True(temps.Remove(new DbDocLibTemp { ID = "t2" }));
            // Removing t2 leaves only t1.
            Assert.Single(temps.Get(new DocLibTempCondition()));
        }
    }
}
