/*
 * Day, Month and Year units that DelayInfo.TimeUnitType applies to Val.
 */
using System;

namespace Mirorel.Portals.Data.NoSql.RuleEngine.Enum
{
    public enum TimeUnitType
    {
        Day,
        Month,
        Year
    }
}
