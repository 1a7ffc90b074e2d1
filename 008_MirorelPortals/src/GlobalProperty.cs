/*
 * Groups global search filters: ConditionObject conditions for Langs, VehZones, Vehs and Fuels,
 * per-name conditions in VehLangs, and the optional integers ShowVers, ZoneNum and VehNum with a
 * PCTool flag.
 */
namespace Mirorel.Portals
{
    public class GlobalProperty
    {
        public ConditionObject Langs
        {
            get;
            set;
        }
        public ConditionObject VehZones
        {
            get;
            set;
        }
        public ConditionObject Vehs
        {
            get;
            set;
        }
        public ConditionObject Fuels
        {
            get;
            set;
        }
        public NameValueObject<ConditionObject>[] VehLangs
        {
            get;
            set;
        }
        public int? ShowVers
        {
            get;
            set;
        }
        public int? ZoneNum
        {
            get;
            set;
        }
        public int? VehNum
        {
            get;
            set;
        }
        public bool? PCTool
        {
            get;
            set;
        }
    }
}
