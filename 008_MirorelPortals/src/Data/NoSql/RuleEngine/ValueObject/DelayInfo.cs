/*
 * Pairs an integer amount Val with a TimeUnitType unit, held by ConfigPackageRule.DelayInfo.
 */
using Mirorel.NoSql;
using Mirorel.Portals.Data.NoSql.RuleEngine.Enum;

namespace Mirorel.Portals.Data.NoSql.RuleEngine.ValueObject
{
    public class DelayInfo
    {
        public int Val { get; set; }
        public TimeUnitType TimeUnitType { get; set; }
    }
}
