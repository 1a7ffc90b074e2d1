/*
 * Declares two data holders with no logic. VehFuncsProperty is a ConditionObject carrying a list
 * of VehicleAssociatedProperty entries and a nullable count. VehicleAssociatedProperty pairs a
 * Name with condition objects and nullable numbers and flags.
 */
namespace Mirorel.Portals
{
    public class VehFuncsProperty : ConditionObject
    {
        public VehicleAssociatedProperty[] SFList { get; set; }

        /// <summary>
        /// Nullable, so an unset count stays null and can be told apart from an explicit 0.
        /// </summary>
        public int? SFuncNum { get; set; }
    }

    public class VehicleAssociatedProperty
    {
        /// <summary>
        /// Fixed name strings; Name below is a plain string, and no code here limits it to these
        /// values.
        /// </summary>
        public const string PROPERTY_NAME_DIAGNOSE = "Diagnose";
        public const string PROPERTY_NAME_SFUNC = "SFunc";
        public const string PROPERTY_NAME_ABS = "ABS";
        public const string PROPERTY_NAME_EPS = "EPS";
        public const string PROPERTY_NAME_GAS = "GAS";
        public const string PROPERTY_NAME_IK = "IK";
        public const string PROPERTY_NAME_LIG = "LIG";
        public const string PROPERTY_NAME_ODM = "ODM";
        public const string PROPERTY_NAME_OST = "OST";
        public const string PROPERTY_NAME_OLT = "OLT";
        public const string PROPERTY_NAME_TPMS = "TPMS";
        public const string PROPERTY_NAME_ADP = "ADP";
        public const string PROPERTY_NAME_BLD = "BLD";
        public const string PROPERTY_NAME_TIM = "TIM";
        public const string PROPERTY_NAME_TPS = "TPS";
        public const string PROPERTY_NAME_BMS = "BMS";
        public const string PROPERTY_NAME_EPB = "EPB";
        public const string PROPERTY_NAME_FSECU = "FSECU";
        public const string PROPERTY_NAME_TOOTH = "TOOTH";

        public string Name { get; set; }

        public ConditionObject Langs { get; set; }

        public NameValueObject<ConditionObject>[] VehLangs { get; set; }


        public ConditionObject VehZones { get; set; }

        public ConditionObject Vehs { get; set; }


        public ConditionObject Fuels { get; set; }

        public NameValueObject<ConditionObject>[] VehVers { get; set; }

        /// <summary>
        /// The nullable int and bool members keep null when unset, which is distinct from 0 or
        /// false.
        /// </summary>
        public int? ShowVers { get; set; }

        public int? ZoneNum { get; set; }

        public int? VehNum { get; set; }

        public bool? PCTool { get; set; }
    }

    
}
