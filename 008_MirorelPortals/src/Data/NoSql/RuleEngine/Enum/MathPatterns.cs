/*
 * Equal and StartWith patterns used by ConfigRange and PackageRange on Code.
 */
using System;

namespace Mirorel.Portals.Data.NoSql.RuleEngine.Enum
{
    public enum MathPatterns
    {
        Equal,
        StartWith
    }
}
