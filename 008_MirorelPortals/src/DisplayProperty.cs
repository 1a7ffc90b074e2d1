/*
 * Groups display filters as ConditionObject conditions for Cates, Langs and Vers, plus optional
 * ShowVers and PCTool values where null means unset.
 */
namespace Mirorel.Portals
{
    public class DisplayProperty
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
}
