/*
 * Groups ECU data filters as ConditionObject conditions for Cates, Langs, Fuels and Vers, plus
 * optional ShowVers and PCTool. ECUPicProperty reuses all of these members unchanged by inheriting
 * them.
 */
namespace Mirorel.Portals
{
    public class ECUDataProperty
    {
        public ConditionObject Cates
        {
            get;
            set;
        }
        public ConditionObject Langs
        {
            get;
            set;
        }
        public ConditionObject Fuels
        {
            get;
            set;
        }
        public ConditionObject Vers
        {
            get;
            set;
        }
        public int? ShowVers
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
    public class ECUPicProperty : ECUDataProperty
    {        
    }
}
