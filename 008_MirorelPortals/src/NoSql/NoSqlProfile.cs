/*
 * Names of the MongoDB databases and collections that the portal's data maintainers open. They are
 * kept as constants so each maintainer passes the same database and collection pair to its base
 * constructor. Database names and top-level collection names are listed separately, and the
 * risk-control collections sit in a nested class of their own.
 */
using System;

namespace Mirorel.Portals.NoSql
{
    /// <summary>
    /// specifiy the db profile of the nosql
    /// </summary>
    public class NoSqlProfile
    {
        // db and collections
        [Obsolete]
        public const string DB_DEVCONFIG_NAME = "DevCfgDb";
        /// <summary>
        /// Paired with DB_DEVCONFIG_NAME by DeviceConfigDataMaintainer; both carry the same
        /// Obsolete mark as that class.
        /// </summary>
        [Obsolete]
        public const string COLLECTION_DEVCONFIG_NAME = "DevCfgs";

        /// <summary>
        /// Database names. The maintainers in this folder use DB_DIAGNOSIS for packages, package
        /// types and profile templates.
        /// </summary>
        public const string DB_DIAGNOSIS = "Diagnosis";
        public const string DB_DIAGNOSE = "Diagnose";
        public const string DB_LOCATION = "Location";
        public const string DB_BASE_DOC_LIB = "BaseDocLib";
        public const string DB_RISK_CONTROL = "RiskControl";


        /// <summary>
        /// Collection names inside those databases. MongoDB names are case-sensitive, so the mixed
        /// and lowercase values below must be used exactly as written. Changing a value points the
        /// code at a different collection and leaves data stored under the old name unread.
        /// </summary>
        public const string COLLECTION_PROFILES = "Profiles";
        public const string COLLECTION_PROFILETEMPLATES = "ProfileTemplates";
        public const string COLLECTION_CATEGORIES = "Categories";
        public const string COLLECTION_PACKAGETYPES = "PackageTypes";
        public const string COLLECTION_PACKAGES = "Packages";
        public const string COLLECTION_DIAGNOSERECORD = "DiagnoseRecords";
        public const string COLLECTION_SCANRECORD = "ScanRecords";
        public const string COLLECTION_POSITION = "Position";
        public const string COLLECTION_VINREPORT = "vinreport";
        public const string COLLECTION_DOC_LIB = "doc_lib";
        public const string COLLECTION_DOC_LIB_TEMP = "doc_lib_temp";
        // Padota collection
        public const string COLLECTION_PADOTACONFIG = "padotaconfig";
        public const string COLLECTION_PADOTASTAT = "padotastat";
        public const string COLLECTION_PADOTASTATIS = "padotaperday";

        public const string COLLECTION_DIAGNOSELOG = "diagnoselog";

        // Customize package type add rules to hide packs

        /// <summary>
        /// 软件包和诊断定制策略规则表
        /// </summary>
        public const string COLLECTION_PACKAGE_RULE = "PackageRule";
        /// <summary>
        /// 软件包与值组关系表
        /// </summary>
        public const string COLLECTION_VAULE_GROUP = "ValueGroup";


        /// <summary>
        /// 诊断软件升级记录：Nosql 2016-06-03
        /// </summary>
        public const string COLLECTION_UPGRADE_RECORD = "UpgradeRecord";

        /// <summary>
        /// Collection names grouped under their own class, so they are referenced as
        /// NoSqlProfile.RiskControl.COLLECTION_...
        /// </summary>
        public class RiskControl
        {
            public const string COLLECTION_CONTROL_CONFIG = "ControlConfig";
            public const string COLLECTION_WHITE_LIST = "WhiteList";
            public const string COLLECTION_DEVICE_OPERATION_RECORD = "DeviceOperationRecord";
            public const string COLLECTION_EARLY_WARNING_POSITION = "EarlyWarningPosition";
            public const string COLLECTION_EARLY_WARNING_RECORD = "EarlyWarningRecord";
            public const string COLLECTION_SPECIAL_FAULT_CODE = "SpecialFaultCode";
            public const string COLLECTION_CALL_SERVICE_RECORD = "CallServiceRecord";
            public const string COLLECTION_LOCATION_CALL_SERVICE_RECORD = "LocationCallServiceRecord";
        }
    }
}
