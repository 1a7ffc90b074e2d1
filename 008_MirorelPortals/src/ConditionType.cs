/*
 * Enumerates twelve comparison and logic operator codes, each pinned to an explicit integer from 0
 * to 11 and tagged with an ObjectDescriptor text.
 */
namespace Mirorel.Portals
{
    /// <summary>
    /// Because every value is explicit, reordering members keeps each stored number's meaning; a
    /// new member needs an unused number.
    /// </summary>
    public enum ConditionType
    {
        [Mirorel.Enterprise.Data.ObjectDescriptor("忽略")]
        IGN = 0,
        [Mirorel.Enterprise.Data.ObjectDescriptor("在设定范围内")]
        IN = 1,
        [Mirorel.Enterprise.Data.ObjectDescriptor("或")]
        OR = 2,
        [Mirorel.Enterprise.Data.ObjectDescriptor("和")]
        AND = 3,
        [Mirorel.Enterprise.Data.ObjectDescriptor("非")]
        NOT = 4,
        [Mirorel.Enterprise.Data.ObjectDescriptor("超出设定范围")]
        NIN = 5,
        [Mirorel.Enterprise.Data.ObjectDescriptor("小于")]
        LT = 6,
        [Mirorel.Enterprise.Data.ObjectDescriptor("小于或者等于")]
        LE = 7,
        [Mirorel.Enterprise.Data.ObjectDescriptor("大于")]
        GT = 8,
        [Mirorel.Enterprise.Data.ObjectDescriptor("大于或者等于")]
        GE = 9,
        [Mirorel.Enterprise.Data.ObjectDescriptor("等于")]
        EQ = 10,
        [Mirorel.Enterprise.Data.ObjectDescriptor("不等于")]
        NEQ = 11
    }
}
