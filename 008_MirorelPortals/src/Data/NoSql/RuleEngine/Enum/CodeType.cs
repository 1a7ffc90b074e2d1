/*
 * Declares CodeType, the Code and Group kinds used by PackageRange.
 */
using System;

namespace Mirorel.Portals.Data.NoSql.RuleEngine.Enum
{
    public enum CodeType
    {
        Code,
        Group
    }
}
