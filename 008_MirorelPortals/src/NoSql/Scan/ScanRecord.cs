/*
 * Parses the JSON result of a vehicle scan into a ScanRecord, stores it in a MongoDB collection,
 * and counts trouble codes per module across stored scans. ScanRecord.Parse reads the "Scan"
 * object and turns each of its properties into a ModuleResult. DTCResult.Parse reads that module's
 * DTC section into TroubleCode objects. DbScanRecord adds the ObjectId for storage, and
 * ScanRecordWrap carries that id as a string. ScanRecordMaintainer writes records and answers
 * queries about vehicles, modules and trouble codes.
 */
using System;
using System.Linq;
using Mirorel.NoSql;
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using Mirorel.Portals.NoSql.Diagnosis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Mirorel.Portals.NoSql.Scan
{
    public class ScanRecordWrap : ScanRecord
    {
        public string Id
        {
            set;
            get;
        }

        /// <summary>
        /// Copies all ten ScanRecord properties by reference. A property added to ScanRecord must
        /// be added here and in FromScanRecord, or it is dropped.
        /// </summary>
        public static ScanRecordWrap Wrap(ScanRecord data)
        {
            if (data == null)
                return null;

            ScanRecordWrap w = new ScanRecordWrap()
            {
                CommData = data.CommData,
                ErrCode = data.ErrCode,
                Modules = data.Modules,
                Msg = data.Msg,
                PackagePath = data.PackagePath,
                XtoolID = data.XtoolID,
                Time = data.Time,
                VehicleName = data.VehicleName,
                VIN = data.VIN,
                SN=data.SN
            };
            return w;
        }

        public static ScanRecordWrap WrapWithId(DbScanRecord data)
        {
            ScanRecordWrap w = Wrap(data);
            if (w == null)
                return null;

            // An unset ObjectId.Empty is sent as a null Id rather than as text.
            w.Id = data.Id == ObjectId.Empty ? null : data.Id.ToString();

            return w;
        }
    }

    public class DbScanRecord : ScanRecord, IMongoModel
    {
        public ObjectId Id
        {
            set;
            get;
        }

        /// <summary>
        /// The ten properties are copied by reference, and the new record's Id is left at its
        /// default value.
        /// </summary>
        public static DbScanRecord FromScanRecord(ScanRecord record)
        {
            if (record == null)
                return null;

            DbScanRecord r = new DbScanRecord()
            {
                CommData = record.CommData,
                ErrCode = record.ErrCode,
                Modules = record.Modules,
                Msg = record.Msg,
                PackagePath = record.PackagePath,
                Time = record.Time,
                VehicleName = record.VehicleName,
                VIN = record.VIN,
                XtoolID = record.XtoolID,
                SN = record.SN
            };
            return r;
        }
    }

    public class DTCResult
    {
        public int? err
        {
            set;
            get;
        }

        public TroubleCode[] dtcs
        {
            set;
            get;
        }

        public string msg
        {
            set;
            get;
        }

        /// <summary>
        /// An ErrorCode above 0 keeps only the message and leaves dtcs null. A null, zero or
        /// negative ErrorCode requires "Result": if it is not an array the method returns null, and
        /// if it is missing the Type access throws. Example: ErrorCode 0 with a Result of two
        /// objects gives two trouble codes.
        /// </summary>
        public static DTCResult Parse(JToken jToken)
        {
            if (jToken == null)
                return null;

            DTCResult r = new DTCResult();

            int? err = jToken.Value<int?>("ErrorCode");
            r.err = err;
            if (err != null && err.Value>0)
            {
                r.msg = jToken.Value<string>("Message");
            }
            else
            {
                JToken jt = jToken["Result"];
                if (jt.Type != JTokenType.Array)
                    return null;

                JArray jarr = jt as JArray;
                int tcnum = 0;
                TroubleCode[] tcs = new TroubleCode[jarr.Count];
                foreach (JToken t in jarr)
                    tcs[tcnum ++] = TroubleCode.Parse(t);
                r.dtcs = tcs;
            }
            return r;
        }
    }

    public class ModuleResult
    {
        public string name
        {
            set;
            get;
        }

        public DTCResult dtc
        {
            set;
            get;
        }
    }

    public class ScanRecord
    {
        public int? ErrCode
        {
            set;
            get;
        }

        public string Msg
        {
            set;
            get;
        }

        public string SN
        {
            set;
            get;
        }

        public ModuleResult[] Modules
        {
            set;
            get;
        }

        public string PackagePath
        {
            set;
            get;
        }

        public int? XtoolID
        {
            set;
            get;
        }

        public DateTime Time
        {
            set;
            get;
        }

        public string VehicleName
        {
            set;
            get;
        }

        public string VIN
        {
            set;
            get;
        }

        public string CommData
        {
            set;
            get;
        }

        /// <summary>
        /// A deserialized result that is not a JToken becomes null through the as cast, and the
        /// overload then returns null.
        /// </summary>
        public static ScanRecord Parse(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;

          return   Parse(JsonConvert.DeserializeObject(json) as JToken);
        }

        public static ScanRecord Parse(JToken jToken)
        {
            if (jToken == null)
                return null;

            ScanRecord r = new ScanRecord();

            // Time is the server's local time when parsing happens, not a time read from the JSON.
            r.Time = DateTime.Now;

            // "Scan" must be present, since a missing one makes jScan null and the Type check
            // throw. A Scan that is not an object gives null.
            JToken jScan = jToken["Scan"];
            if (jScan.Type != JTokenType.Object)
                return null;

            int? errCode = jScan.Value<int?>("ErrorCode");
            // Any ErrorCode present here, even 0, counts as a failed scan and leaves Modules null,
            // unlike DTCResult, where only values above 0 do.
            if (errCode != null)
            {
                r.ErrCode = errCode.Value;
                r.Msg = jScan.Value<string>("Message");
            }
            else
            {
                // Every child of the Scan object is taken as a module keyed by its property name.
                // Example: {"ABS":{"DTC":...},"ECM":{"DTC":...}} gives two modules, named ABS and
                // ECM.
                JToken[] tModules = jScan.Children().ToArray();

                r.Modules = new ModuleResult[tModules.Length];

                for (int i = 0; i < tModules.Length; i++)
                {
                    var jItem = tModules[i] as JProperty;
                    r.Modules[i] = new ModuleResult()
                    {
                        name = jItem.Name,
                        dtc = DTCResult.Parse(jItem.Value["DTC"])
                    };
                }
            }

            // These top-level fields are read in both branches. CarInfo is stored as VehicleName,
            // which the maintainer's vehicle and module queries filter on.
            r.PackagePath = jToken.Value<string>("PackagePath");
            r.VehicleName = jToken.Value<string>("CarInfo");
            r.VIN = jToken.Value<string>("VIN");
            r.XtoolID = jToken.Value<int?>("XtoolID");
            r.CommData = jToken.Value<string>("CommData");
            r.SN = jToken.Value<string>("SN");
            return r;
        }
    }

    public class ScanRecordMaintainer : MongoDataMaintainer<DbScanRecord>
    {
        public ScanRecordMaintainer(): base("Diagnose","ScanRecords"){}

        public bool Add(DbScanRecord data)
        {
            if (data == null)
                return false;

            return !Collection.Insert(data).HasLastErrorMessage;

        }

        public bool AddRange(DbScanRecord[] data)
        {
            if (data == null || data.Length == 0)
                return false;

            // One null element rejects the whole batch before anything is written, and the
            // InsertBatch result is not checked.
            foreach (DbScanRecord r in data)
            {
                if (r == null)
                    return false;
            }

            Collection.InsertBatch(data);
            return true;
        }

        public long Count()
        {
            return Collection.Count();
        }

        public string[] GetVehicles()
        {
            BsonValue[] v = Collection.Distinct("VehicleName").ToArray();
            string[] vv = new string[v.Length];
            for (int i = 0; i < vv.Length; i++)
                vv[i] = v[i].AsString;
            return vv;
        }

        public string[] GetModules(string[] vehs)
        {
            // Distinct over the array path Modules.name gives every module name found in scans of
            // the listed vehicles.
            BsonValue[] v = Collection.Distinct("Modules.name", Query.In("VehicleName", vehs.ToBsonValueArray())).ToArray();
            string[] vv = new string[v.Length];
            for (int i = 0; i < vv.Length; i++)
                vv[i] = v[i].AsString;
            return vv;
        }

        public int GetModuleTroubleCodeNum(string[] vehs, string module)
        {
            // The conditions apply to the Modules array as a whole, so the loop reselects the
            // first module with that name and rechecks its dtc.
            var records = Collection.Find(Query.And(
                Query.In("VehicleName", vehs.ToBsonValueArray()),
                Query.EQ("Modules.name", module),
                Query.Not(Query.EQ("Modules.dtc", BsonNull.Value))));

            int num = 0;
            foreach (DbScanRecord sr in records)
            {
                ModuleResult md = sr.Modules.Where(d => d.name == module).FirstOrDefault();
                if (md != null && md.dtc != null)
                {
                    // Codes count only when err is set and not above 0, so a module parsed with a
                    // null ErrorCode adds nothing even if dtcs is filled. Example: err 0 with 3
                    // codes adds 3, and err 5 adds 0.
                    if (md.dtc.err != null)
                    {
                        if (md.dtc.err.Value <= 0 && md.dtc.dtcs != null)
                            num += md.dtc.dtcs.Length;
                    }
                }
            }
            return num;
        }

        public DbScanRecord Get(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            // Text that is not a valid ObjectId makes ObjectId.Parse throw FormatException, and an
            // id with no stored scan gives null.
            return Collection.Find(Query.EQ("_id", ObjectId.Parse(id))).FirstOrDefault();
        }
    }
}
