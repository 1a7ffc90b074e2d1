namespace Mirorel.Enterprise
{
    /// <summary>
    /// 字段比较方式。SQL、MongoDB 与门户维护者各用一套名称，同一含义的名称取同一个值。
    /// </summary>
    public enum ComparePatterns
    {
        /// <summary>
        /// 未定义（不参与查询）
        /// </summary>
        Undefined = 0,
        None = 0,

        /// <summary>
        /// 在集合内
        /// </summary>
        In = 1,
        IN = In,
        Include = In,
        EqualsAny = In,
        InRange = In,
        INTERSECT = In,
        InArray = In,

        /// <summary>
        /// 不在集合内
        /// </summary>
        NotIn = 2,
        NIN = NotIn,
        Nothave = NotIn,
        NotInArray = NotIn,

        /// <summary>
        /// 等于
        /// </summary>
        EQ = 3,
        EQUALS = EQ,
        Equals = EQ,
        Equal = EQ,

        /// <summary>
        /// 不等于
        /// </summary>
        NEQ = 4,

        /// <summary>
        /// 大于
        /// </summary>
        GT = 5,
        GreaterOnly = GT,

        /// <summary>
        /// 大于或等于
        /// </summary>
        GE = 6,
        GreaterEqualOnly = GE,

        /// <summary>
        /// 小于
        /// </summary>
        LT = 7,
        LessOnly = LT,

        /// <summary>
        /// 小于或等于
        /// </summary>
        LE = 8,
        LessEqualOnly = LE,

        /// <summary>
        /// 在两值之间（含两端）
        /// </summary>
        Between = 9,
        GreaterEqualLess = Between,

        /// <summary>
        /// 模糊匹配
        /// </summary>
        Like = 10,

        /// <summary>
        /// 左模糊匹配
        /// </summary>
        LeftLike = 11,

        /// <summary>
        /// 正则/模式匹配
        /// </summary>
        Matchs = 12,
        Matches = Matchs,

        /// <summary>
        /// 为空
        /// </summary>
        IsNull = 13,

        /// <summary>
        /// 不为空
        /// </summary>
        NotNull = 14,
        IsNotNull = NotNull,

        /// <summary>
        /// 字段存在
        /// </summary>
        Exists = 15,

        /// <summary>
        /// 字段不存在
        /// </summary>
        NotExists = 16
    }
}
