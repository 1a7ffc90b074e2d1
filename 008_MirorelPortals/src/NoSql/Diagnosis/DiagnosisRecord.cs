/*
 * Models diagnosis records sent by clients, stores them in a MongoDB collection, and converts them
 * to and from transport forms. HTTP form data carries JSON text in its "parameters" field, which
 * DbDiagnosisRecord or DiagnosisRecordWrap deserializes. DiagnosisRecordWrap carries the ObjectId
 * as a string so it survives JSON, and UnwrapWithId turns it back into a DbDiagnosisRecord.
 * DiagnosisRecordMaintainer inserts records and answers queries about vehicles, modules and
 * trouble codes over the stored documents.
 */
using System;
using System.Linq;
using Mirorel.NoSql;
using MongoDB.Driver.Builders;
using MongoDB.Bson;
using Mirorel.Enterprise.Data;
using Mirorel.Enterprise;
using Mirorel.Portals.Data.NoSql.Diagnosis;

namespace Mirorel.Portals.NoSql.Diagnosis
{
    public class ClientInfo
    {
        public string OrgId
        {
            set;
            get;
        }

        public string SerialNo
        {
            set;
            get;
        }

        public string UserName
        {
            set;
            get;
        }

        public string Workstation
        {
            set;
            get;
        }
    }

    public class DiagnosisRecord
    {
        public ClientInfo Client        
        {
            set;
            get;
        }

        public string DiagPath
        {
            set;
            get;
        }

        public string PlateNumber
        {
            set;
            get;
        }

        public int Mileage
        {
            set;
            get;
        }

        public VehicleModule[] Module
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

        public Mirorel.Portals.Data.NoSql.Diagnosis.Location Position
        {
            set;
            get;
        }
    }

    public class DbDiagnosisRecord : DiagnosisRecord,IMongoModel
    {
        public ObjectId Id
        {
            set;
            get;
        }

        /// <summary>
        /// data must contain "parameters", or Replace throws on null. Every exact "Id": key,
        /// including keys in nested objects, is renamed to "Ignored": so a client-sent Id is not
        /// bound. A key written with a space before the colon is not renamed.
        /// </summary>
        public static DbDiagnosisRecord FromNameValueCollection(System.Collections.Specialized.NameValueCollection data)
        {
            string parameterString = data["parameters"];
            return HelperRoutines.DeserializeFromJSONEx<DbDiagnosisRecord>(parameterString.Replace("\"Id\":", "\"Ignored\":"));
        }

        public static DbDiagnosisRecord[] ArrayFromNameValueCollection(System.Collections.Specialized.NameValueCollection data)
        {
            string parameterString = data["parameters"];
            return HelperRoutines.DeserializeFromJSONEx<DbDiagnosisRecord[]>(parameterString.Replace("\"Id\":", "\"Ignored\":"));
        }
    }

    public class VehicleModule
    {
        /// <summary>
        /// 模块名称，此列是必需项
        /// </summary>
        public string ModuleName
        {
            set;
            get;
        }

        /// <summary>
        /// 数据流
        /// </summary>
        public DataStreamItem[] Datastream
        {
            set;
            get;
        }

        /// <summary>
        /// 电子信息，编号否类信息
        /// </summary>
        public NameValuePair[] EcuInfo
        {
            set;
            get;
        }

        /// <summary>
        /// 故障代码
        /// </summary>
        public TroubleCode[] TroubleCode
        {
            set;
            get;
        }
    }

    public class DataStreamItem : NameValuePair
    {
        public string Unit
        {
            set;
            get;
        }
    }

    public class DiagnosisRecordMaintainer : MongoDataMaintainer<DbDiagnosisRecord>
    {
        public DiagnosisRecordMaintainer(): base("Diagnose" , "DiagnoseRecords"){}

        /// <summary>
        /// A null record is rejected without touching the database; otherwise success means only
        /// that the insert result reports no error message.
        /// </summary>
        public bool Add(DbDiagnosisRecord data)
        {
            if (data == null)
                return false;

            return !Collection.Insert(data).HasLastErrorMessage;
        }

        public bool AddRange(DbDiagnosisRecord[] data)
        {
            if (data == null || data.Length == 0)
                return false;

            // Every element is checked before anything is inserted, so one null rejects the whole
            // batch and nothing is written. The InsertBatch result is not inspected, so true only
            // means the call did not throw.
            foreach (DbDiagnosisRecord r in data)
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
            // Each distinct value must be a BSON string, because AsString throws
            // InvalidCastException for any other type, such as a null VehicleName.
            BsonValue[] v = Collection.Distinct("VehicleName").ToArray();
            string[] vv = new string[v.Length];
            for (int i = 0; i < vv.Length; i++)
                vv[i] = v[i].AsString;
            return vv;
        }

        public string[] GetModules(string[] vehs)
        {
            // Distinct over the array path Module.ModuleName yields each module name found in any
            // record whose VehicleName is in vehs.
            BsonValue[] v = Collection.Distinct("Module.ModuleName", Query.In("VehicleName", vehs.ToBsonValueArray())).ToArray();
            string[] vv = new string[v.Length];
            for (int i = 0; i < vv.Length; i++)
                vv[i] = v[i].AsString;
            return vv;
        }

		public int GetModuleTroubleCodeNum(string[] vehs, string module)
        {
            // The query conditions apply to the Module array as a whole, not to one element, so a
            // record may match through different modules. The loop therefore reselects the module
            // by name and rechecks its TroubleCode.
            var records = Collection.Find(Query.And(
                Query.In("VehicleName", vehs.ToBsonValueArray()),
                Query.EQ("Module.ModuleName", module),
                Query.Not(Query.EQ("Module.TroubleCode", BsonNull.Value))));

            int num = 0;
            foreach (DbDiagnosisRecord dr in records)
            {
                // Only the first module with that name in each record counts. Example: two records
                // whose "ABS" modules hold 3 and 2 codes give 5.
                VehicleModule md = dr.Module.Where(d => d.ModuleName == module).FirstOrDefault();
                if (md != null && md.TroubleCode != null)
                {
                    num += md.TroubleCode.Length;
                }
            }
            return num;
        }

        public DbDiagnosisRecord Get(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            // A null or empty id gives null, and so does an id with no stored record, through
            // FirstOrDefault. Text that is not a valid ObjectId makes ObjectId.Parse throw
            // FormatException.
            return Collection.Find(Query.EQ("_id", ObjectId.Parse(id))).FirstOrDefault();
        }
    }

    public class DiagnosisRecordWrap : DiagnosisRecord
    {
        public string Id
        {
            set;
            get;
        }

        /// <summary>
        /// Fields are copied by reference, so Client and Module are shared with data, not cloned.
        /// </summary>
        public static DiagnosisRecordWrap Wrap(DiagnosisRecord data)
        {
            if (data == null)
                return null;

            // PlateNumber is copied along with the other fields, here and in Unwrap.
            DiagnosisRecordWrap wrap = new DiagnosisRecordWrap
            {
                Client = data.Client,
                DiagPath = data.DiagPath,
                PlateNumber = data.PlateNumber,
                Mileage = data.Mileage,
                Module = data.Module,
                Time = data.Time,
                VehicleName = data.VehicleName,
                VIN = data.VIN,
                Position = data.Position
            };

            return wrap;
        }

        public static DiagnosisRecordWrap WrapWithId(DbDiagnosisRecord data)
        {
            DiagnosisRecordWrap wrap = Wrap(data);

            if (wrap == null)
                return null;

            // ObjectId.Empty becomes a null Id, which UnwrapWithId leaves unset, so an unset id
            // stays unset across the round trip.
            wrap.Id = data.Id == ObjectId.Empty ? null : data.Id.ToString();

            return wrap;
        }

        public static DiagnosisRecordWrap FromHttp(System.Collections.Specialized.NameValueCollection data)
        {
            string parameterString = data["parameters"];
            // Unlike DbDiagnosisRecord, no key is renamed here, so an Id in the JSON is kept as
            // the string form of the record's ObjectId.
            return HelperRoutines.DeserializeFromJSONEx<DiagnosisRecordWrap>(parameterString);
        }

        public static DiagnosisRecordWrap[] ArrayFromHttp(System.Collections.Specialized.NameValueCollection data)
        {
            string parameterString = data["parameters"];
            return HelperRoutines.DeserializeFromJSONEx<DiagnosisRecordWrap[]>(parameterString);
        }

        public DiagnosisRecord Unwrap()
        {
            // Returns this same instance typed as its base, not a copy, so a change through either
            // reference is seen through the other.
            return this;
        }

        /// <summary>
        /// data must be non-null. Its reference fields are set to the same objects this wrapper
        /// holds.
        /// </summary>
        public void Unwrap(DiagnosisRecord data)
        {
            data.Client = Client;
            data.DiagPath = DiagPath;
            data.PlateNumber = PlateNumber;
            data.Mileage = Mileage;
            data.Module = Module;
            data.Time = Time;
            data.VehicleName = VehicleName;
            data.VIN = VIN;
            data.Position = Position;
        }

        public DbDiagnosisRecord UnwrapWithId()
        {
            DbDiagnosisRecord record = new DbDiagnosisRecord();
            Unwrap(record);
            if (!string.IsNullOrEmpty(Id))
            {
                // A malformed Id makes ObjectId.Parse throw. A null or empty Id leaves the
                // record's default Id.
                record.Id = ObjectId.Parse(Id);
            }

            return record;
        }
    }
}
